using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages a group of toggle buttons, each tied to one mode view, so that at most one view is open
/// at a time and gDefault is shown when none is.
/// </summary>
public class ModeManager : MonoBehaviour 
{
	/// <summary>
	/// When set, gDefault is never cleared by VoidGDefault and is only shown while the run mode is
	/// Standby.
	/// </summary>
	[SerializeField] private bool b_isStandbyScreen;
	
	public GameObject gDefault; 	// Reference to the displayed View when there are no modes active
	public bool bTriggerFirst; 		// If true, if there are no buttons active, the first one on the array is activated
	public ModeKeyValue[] gModeKeyVal;

	/// <summary>
	/// Overlay objects. ToggleBlocker leaves at most one of them active.
	/// </summary>
	[SerializeField] private GameObject go_blockerRegular, go_blockerGraphics, go_blockerControls, go_blockerModes;
	
	// Is linked to only 1 button, and has only 1 Mode view tied to it
	private Dictionary<Button, GameObject> buttonToMode = new Dictionary<Button, GameObject>(); 	
	// Is linked to a button, and has 1 variant that it can toggle with the visual between 1-N
	private Dictionary<Button, GameObject> buttonToSubMenu = new Dictionary<Button, GameObject>(); 	
	// The change the visual of the active button
	private Dictionary<Button, ActiveStateSpriteSwap> buttonToActiveView = new Dictionary<Button, ActiveStateSpriteSwap>(); 


	/// <summary>
	/// These are faded in or out when backup is enabled or disabled for the active mode. The
	/// Virtual list is used for the virtual mode instead.
	/// </summary>
	[SerializeField] private List<CanvasGroup> list_cgrToToggle = new List<CanvasGroup>();
	[SerializeField] private List<CanvasGroup> list_cgrToToggleVirtual = new List<CanvasGroup>();
	[SerializeField] private List<ModeBackupEnabled> list_backupStatusForModes = new List<ModeBackupEnabled>();

	/// <summary>
	/// Clearing gDefault stops Refresh and ActivateDefault from showing any fallback view. A
	/// standby screen keeps its default.
	/// </summary>
	public void VoidGDefault()
	{
		if (!b_isStandbyScreen)
		{
			gDefault = null;
		}
	}
	void Start()
	{
		Initialize();
	}


	private bool initialized = false;

	/// <summary>
	/// Can run from Start or lazily from the first Refresh, whichever comes first. The initialized
	/// flag keeps it from running twice in the normal order.
	/// </summary>
	private void Initialize()
	{
		// Subscribes on every call. Running it again would register ButtonDeactivated a second
		// time.
		UIEvents.ClosedByCancel += ButtonDeactivated;

		foreach (ModeKeyValue mkv in gModeKeyVal)
		{
			// Entries with a missing button or view are skipped. A duplicate button keeps only its
			// first view.
			if (mkv.bButton!=null && mkv.gMode!=null)
			{
				if (!buttonToMode.ContainsKey(mkv.bButton))
				{
					this.buttonToMode[mkv.bButton] = mkv.gMode;
					// Every mode view starts hidden, so the only visible view is the one Refresh
					// opens.
					mkv.gMode.SetActive(false);
					ActiveStateSpriteSwap x = mkv.bButton.GetComponent<ActiveStateSpriteSwap>();
					if (x != null)
					{
						this.buttonToActiveView[mkv.bButton] = x;
					}
				}
			}
		}
		// This runs after the dictionaries are filled, because FirstStart looks the first button
		// up in buttonToActiveView, and after the flag is set, because FirstStart's Refresh would
		// otherwise run Initialize again.
		initialized = true;
		if (bTriggerFirst)
		{
			FirstStart();
		}
	}

	// NotFirstOnEnableThisTime is called before this Monobehaviour 'becomes' disabled inside its hierarchy
	// during the call of VentilatorMode::setMode at the start of a test.  Because the game objects for modes
	// tend to destroy themselves on disable, we have to make sure we don't run the Setup Mode flow again
	// as we re-enable them at the end of a self test.  We reset the flags back to what they were originally in 
	// response to the next OnEnable message, once it has skipped that flow.
	private bool triggeredChangeOfFirstOnEnable = false;
	private bool OriginalFirstOnEnable = false;
	private bool OriginalbTriggerOnFirst = false;
	/// <summary>
	/// Saves the current flags before clearing them. The next OnEnable restores the saved values,
	/// so the suppression lasts for one disable/enable cycle only.
	/// </summary>
	public void NotFirstOnEnableThisTime()
	{
		OriginalFirstOnEnable = FirstOnEnable;
		OriginalbTriggerOnFirst = bTriggerFirst;

		FirstOnEnable = false;
		bTriggerFirst = false;	
		triggeredChangeOfFirstOnEnable = true;
	}

	/// <summary>
	/// Automatically Opens the first button on the ModeManager
	/// </summary>
	/// 
	public bool FirstOnEnable = false;
	/// <summary>
	/// Both FirstOnEnable and bTriggerFirst must be true to reopen the first view each time the
	/// object is enabled.
	/// </summary>
	private void OnEnable() 
	{
		if (FirstOnEnable && bTriggerFirst)
		{
			FirstStart();
		}
		// Restores only when NotFirstOnEnableThisTime was called. An ordinary enable leaves the
		// flags untouched.
		if (triggeredChangeOfFirstOnEnable)
		{
			FirstOnEnable = OriginalFirstOnEnable;
			bTriggerFirst = OriginalbTriggerOnFirst;	
			triggeredChangeOfFirstOnEnable = false;
		}
	}

	/// <summary>
	/// Disables the button and dims its label, and closes its view if open, as CloseAll does. It
	/// then drops every entry using that button from the array and the lookups, and shows the
	/// default view if nothing is left open.
	/// </summary>
	public void RemoveModeKeyValue(ModeKeyValue mkvNew, Text t = null)
	{
		if (mkvNew.bButton.interactable)
		{
			mkvNew.bButton.interactable = false;
			if (t!=null)
			{
				t.color = new Color(0.1137f, 0.192f, 0.4274f);
			}
		}
		
		if (buttonToMode.ContainsKey(mkvNew.bButton) && buttonToMode[mkvNew.bButton].activeSelf)
		{
			buttonToMode[mkvNew.bButton].SetActive(false);
			if (buttonToActiveView.ContainsKey(mkvNew.bButton))
			{
				buttonToActiveView[mkvNew.bButton].ActiveStateToggle();
			}
		}

		// Works on a copy because entries are removed while the loop index advances.
		List<ModeKeyValue> tempMKV = new List<ModeKeyValue>();
		tempMKV.AddRange(gModeKeyVal);

		for (int i=0; i<tempMKV.Count; i++)
		{
			if (tempMKV[i].bButton == mkvNew.bButton)
			{
				buttonToMode.Remove(tempMKV[i].bButton);
				buttonToActiveView.Remove(tempMKV[i].bButton);
				// Removing shifts the next element into index i, which is then skipped. This is
				// only harmless while a button appears at most once.
				tempMKV.Remove(tempMKV[i]);
			}
		}

		gModeKeyVal = tempMKV.ToArray();

		CheckModeViewState();
	}

	/// <summary>
	/// Re-enables the button and whitens its label. Then it appends the entry and registers any
	/// button not already mapped, hiding its view the same way Initialize does.
	/// </summary>
	public void AddModeKeyValue(ModeKeyValue mkvNew, Text t = null)
	{
		if (!mkvNew.bButton.interactable)
		{
			mkvNew.bButton.interactable = true;
			if (t!=null)
			{
				t.color = new Color(1f, 1f, 1f);
			}
		}

		List<ModeKeyValue> tempMKV = new List<ModeKeyValue>();
		tempMKV.AddRange(gModeKeyVal);
		// Appended without a duplicate check. A button already in the array gets a second entry,
		// but its original view mapping is kept.
		tempMKV.Add(mkvNew);

		gModeKeyVal = tempMKV.ToArray();

		foreach (ModeKeyValue mkv in gModeKeyVal)
		{
			if (mkv.bButton!=null && mkv.gMode!=null)
			{
				if (!buttonToMode.ContainsKey(mkv.bButton))
				{
					buttonToMode[mkv.bButton] = mkv.gMode;
					mkv.gMode.SetActive(false);
					ActiveStateSpriteSwap x = mkv.bButton.GetComponent<ActiveStateSpriteSwap>();
					if (x != null)
					{
						this.buttonToActiveView[mkv.bButton] = x;
					}
				}
			}
		}

		CheckModeViewState();
	}

	
	/// <summary>
	/// Adds a sub menu to a button.  The button will toggle its child menu
	/// on and off.
	/// </summary>
	/// <param name="b">The button that will be assigned the sub menu.</param>
	/// <param name="g">The sub menu.</param>
	/// 
	public void AddSubMenu(Button b, GameObject g) 
	{
		if (!buttonToSubMenu.ContainsKey(b)) 
		{
			buttonToSubMenu[b] = g;
		}
	}

	/// <summary>
	/// Acts as the click handler. Opening one view closes every other open view and submenu, and
	/// clicking an open view closes it.
	/// </summary>
	public void Refresh(Button button) 
	{
		if (!initialized)
		{
			Initialize();
		}

		/// Flag for when the view should be deactivated 
		bool no_more_active = false;

		// Make sure the Button, that will be clicked, has a mode assigned to it
		if (buttonToMode.ContainsKey(button)) 
		{
			// Every other open view and submenu is closed, and its button sprite is swapped back.
			foreach (Button b in buttonToMode.Keys)
			{
				// If the Button being evaluated, is not the clicked button
				if (b != button)
				{
					if (buttonToMode[b].activeSelf)
					{
						buttonToMode[b].SetActive(false);
						if (buttonToActiveView.ContainsKey(b))
						{
	                		buttonToActiveView[b].ActiveStateToggle();
						}
					}

					if (buttonToSubMenu.ContainsKey(b) && buttonToSubMenu[b].activeSelf)
					{
						buttonToSubMenu[b].SetActive(false);
						if (buttonToActiveView.ContainsKey(b))
						{
	                		buttonToActiveView[b].ActiveStateToggle();
						}
					}
				}
				else
				{
					// Clicked a second time, the view closes and all blockers are cleared. The
					// clicked button's sprite is not toggled here.
					if (buttonToMode[b].activeSelf)
					{
						// deactivate mode
						buttonToMode[b].SetActive(false);
						ToggleBlocker(null);
					}
					else
					{
						// If this button's submenu is open, the click only closes the submenu and
						// leaves the mode view shut.
						if (buttonToSubMenu.ContainsKey(b))
						{
							if (buttonToSubMenu[b].activeSelf)
							{
								buttonToSubMenu[b].SetActive(false);
							}
							else
							{
								buttonToMode[b].SetActive(true);
								no_more_active = true;
							}
						}
						else
						{
							buttonToMode[b].SetActive(true);
							
							// The blocker is chosen by the button's GameObject name, so renaming a
							// button in the scene silently drops its blocker.
							switch (b.name) {
								case "Button Main Down Graphics":
									ToggleBlocker(go_blockerGraphics);
									break;
								case "Button Main Bottom Controls":
									ToggleBlocker(go_blockerControls);
									break;
								case "Button Main Top Modes":
									ToggleBlocker(go_blockerModes);
									break;
								case "Button Main Down Monitoring":
								case "Button Main Down Tools":
								case "Button Main Down Events":
								case "Button Main Down System":
								case "Button Main Bottom Alarms":
									ToggleBlocker(go_blockerRegular);
									break;
								default:
									break;
							}

							// A view is now open, so gDefault is hidden below.
							no_more_active = true;
						}
					}
				}
			}
		}

		// If there are no mode views marked active, then the gDefault GameObject is toggled on
		if (!no_more_active && gDefault != null)
		{
			if (b_isStandbyScreen)
			{
				if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Standby))
				{
					gDefault.SetActive(true);
				}
			}
			else
			{
				gDefault.SetActive(true);
			}
		}
		else if (no_more_active && gDefault != null)
		{
			gDefault.SetActive(false);
		}
	}

	/// <summary>
	/// Called on UIEvents.ClosedByCancel. Buttons that do not belong to this manager are ignored.
	/// </summary>
	private void ButtonDeactivated(Button b) 
	{
		if (buttonToMode.ContainsKey(b))
		{
			CheckModeViewState();
		}
	}
	
	public void CheckModeViewState()
	{
		if(!AreAnyActive())
		{
			ActivateDefault();
		}
	}

	/// <summary>
	/// Checks only the mode views. An open submenu does not count as active.
	/// </summary>
	private bool AreAnyActive()
	{
		bool truth = false;
		foreach(Button b in buttonToMode.Keys)
		{
			if (buttonToMode[b].activeSelf)
			{
				truth = true;
			}
		}
		return truth;
	}

	private void ActivateDefault()
	{
		if (gDefault!=null)
		{
			if (b_isStandbyScreen)
			{
				if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Standby))
				{
					gDefault.SetActive(true);
				}
			}
			else
			{
				gDefault.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Opens the first entry only when its button has an ActiveStateSpriteSwap and is interactable.
	/// With an empty array it does nothing.
	/// </summary>
	public void FirstStart()
	{
		if (gModeKeyVal.Length > 0)
		{
			if (buttonToActiveView.ContainsKey(gModeKeyVal[0].bButton))
			{
				// Reactivates a hidden first button before its Button component's interactable
				// flag is read and Refresh runs.
				if(!gModeKeyVal[0].bButton.gameObject.activeSelf)
				{
					gModeKeyVal[0].bButton.gameObject.SetActive(true);
				}
				if (buttonToActiveView[gModeKeyVal[0].bButton].gameObject.GetComponent<Button>().interactable)
				{
					// Flips the sprite to its active state first, because Refresh does not toggle
					// the clicked button's sprite when it opens a view.
					buttonToActiveView[gModeKeyVal[0].bButton].ActiveStateToggle();
		            Refresh(gModeKeyVal[0].bButton);
				}
			}
		}
	}


    /// <summary>
    /// Turns off all four blockers, then turns on the one given. Passing null leaves none active.
    /// </summary>
    public void ToggleBlocker ( GameObject blocker ) {
		go_blockerRegular.SetActive(false);
		go_blockerGraphics.SetActive(false);
		go_blockerControls.SetActive(false);
		go_blockerModes.SetActive(false);
		
		if (blocker) {
			blocker.SetActive(true);
		}
    }

	/// <summary>
	/// Closes all the views the mode manager manages.
	/// </summary>
	public void CloseAll()
	{
		foreach (Button b in buttonToMode.Keys)
		{
			if (buttonToMode[b].activeSelf)
			{
				// deactivate mode
				buttonToMode[b].SetActive(false);
				if (buttonToActiveView.ContainsKey(b))
				{
					buttonToActiveView[b].ActiveStateToggle();
				}
			}

			if (buttonToSubMenu.ContainsKey(b) && buttonToSubMenu[b].activeSelf)
			{
				buttonToSubMenu[b].SetActive(false);
				if (buttonToActiveView.ContainsKey(b))
				{
					buttonToActiveView[b].ActiveStateToggle();
				}
			}
		}
	}

    /// <summary>
    /// The apnea backup flag is set even when no ModeBackupEnabled entry matches the mode name. The
    /// overlays fade and the stored status changes only when an entry is found.
    /// </summary>
    public void EnableBackupForMode(bool isVirtual)
    {
        // A virtual request looks up the virtual mode's name, otherwise the active mode's name.
        string modeName = (isVirtual == true) ? VentilatorLogic.Instance.virtualModeName : VentilatorLogic.Instance.activeModeName;
        ModeBackupEnabled res = list_backupStatusForModes.Find(cur => cur.modeName.Equals(modeName));

		VentilatorLogic.Instance.parameterLogic.setApneaBackup(true);
        if (res != null)
        {
            res.isEnabled = true;

            if (isVirtual == false)
            {
                Debug.Log("ENABLE REAL");
               
                foreach (CanvasGroup cgr in list_cgrToToggle)
                {
                    Utils.FadeTargetCanvasGroup_SmootherStep(cgr, 0.01f, 1, true, true);
                }
            }
            else
            {
                Debug.Log("ENABLE VIRTUAL");

                foreach (CanvasGroup cgr in list_cgrToToggleVirtual)
                {
                    Utils.FadeTargetCanvasGroup_SmootherStep(cgr, 0.01f, 1, true, true);
                }
            }
        }
    }

    /// <summary>
    /// Mirrors EnableBackupForMode. It fades overlays to 0 and clears the flag, again even when the
    /// mode has no entry.
    /// </summary>
    public void DisableBackupForMode(bool isVirtual)
    {
        string modeName = (isVirtual == true) ? VentilatorLogic.Instance.virtualModeName : VentilatorLogic.Instance.activeModeName;
        ModeBackupEnabled res = list_backupStatusForModes.Find(cur => cur.modeName.Equals(modeName));

		VentilatorLogic.Instance.parameterLogic.setApneaBackup(false);
        if (res != null)
        {
            res.isEnabled = false;
            
            if (isVirtual == false)
            {
                Debug.Log("DISABLE REAL");
                
                foreach (CanvasGroup cgr in list_cgrToToggle)
                {
                    Utils.FadeTargetCanvasGroup_SmootherStep(cgr, 0.01f, 0, false, false);
                }
            }
            else
            {
                Debug.Log("DISABLE VIRTUAL");

                foreach (CanvasGroup cgr in list_cgrToToggleVirtual)
                {
                    Utils.FadeTargetCanvasGroup_SmootherStep(cgr, 0.01f, 0, false, false);
                }
            }
        }
    }

    /// <summary>
    /// Pushes the stored status for the mode into parameterLogic, when an entry exists, before
    /// reading it back. An unknown mode returns whatever parameterLogic already held.
    /// </summary>
    public bool IsBackupEnabledForMode(string modeName)
    {
        ModeBackupEnabled res = list_backupStatusForModes.Find(cur => cur.modeName.Equals(modeName));

        if (res != null)
        {
			VentilatorLogic.Instance.parameterLogic.setApneaBackup(res.isEnabled);
        }

        return VentilatorLogic.Instance.parameterLogic.getApneaBackup();
    }

}
