using UnityEngine;
using RENROTRO.Interfaces;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Used for ui elements that should be disabled for different modes
/// </summary>
public class ButtonRefList : MonoBehaviour
{


	/// <summary>
	/// Taken from the ventilator singleton in Start; every check below does nothing while it is
	/// null.
	/// </summary>
	private ParameterLogic _sceneParamLogic;
	private TurnOnDisabledAbsentForModes todafm;
	/// <summary>
	/// Each holder's unity_ID picks the parameter it shows and is rewritten here for the cap
	/// parameter.
	/// </summary>
	[SerializeField] List<ButtonRefHolder> buttonRefHolders = new List<ButtonRefHolder>();

	// if mode is virtual is true, use VirtualModeButtonCheck
	// if mode is virtual is false, use active mode
	public bool ModeIsVirtual = true;

	/// <summary>
	/// Only these IDs get the debug log in the virtual mode check.
	/// </summary>
	private List<string> UnityIDs = new List<string>(new string[] { "Rate", "VT"});

	// Use this for initialization
	void Start ()
	{
		//Get scene's ParameterLogic
		_sceneParamLogic = VentilatorLogic.Instance.myPM;

		// Runs the check once the scene's ParameterLogic is known, then lets
		// TurnOnDisabledAbsentForModes adjust the result, so its changes are not overwritten.
		if (ModeIsVirtual)
		{
			VirtualModeButtonCheck();
		}
		else
		{
			ActiveModeButtonCheck();
		}

		todafm = this.gameObject.GetComponent<TurnOnDisabledAbsentForModes>();
		if (todafm != null)
		{
			todafm.CallAfterButtonList();
		}

		//add a mode change listener
		EventSystemExtension.ModeChange.AddListener(CheckModeForButtons);
	}

	/// <summary>
	/// OnEnable runs before Start, so on first enable _sceneParamLogic is still null and the check
	/// changes nothing; it matters when the object is enabled again later.
	/// </summary>
	void OnEnable()
	{
		if (ModeIsVirtual)
		{
			VirtualModeButtonCheck();
		}
		else
		{
			ActiveModeButtonCheck();
		}
		todafm = this.gameObject.GetComponent<TurnOnDisabledAbsentForModes>();
		if (todafm != null)
		{
			todafm.CallAfterButtonList();
		}
	}


	/// <summary>
	/// Mode change listener; it uses the same source, virtual or active, chosen by ModeIsVirtual.
	/// </summary>
	public void CheckModeForButtons()
	{
		if (ModeIsVirtual)
		{
			VirtualModeButtonCheck();
		}
		else
		{
			ActiveModeButtonCheck();
		}
	}


	/// <summary>
	/// Shows, hides and enables holders for the previewed mode. An empty unity_ID hides the holder
	/// and skips the remaining checks for it.
	/// </summary>
	private void VirtualModeButtonCheck()
	{
		foreach (ButtonRefHolder brh in buttonRefHolders)
		{
			if (_sceneParamLogic != null)
			{
				//Set valid bool for each button to true or false
				if (string.IsNullOrEmpty(brh.unity_ID))
				{
					brh.gameObject.SetActive(false);
					continue;
				}

				// Handle cap parameter
				if (brh.unity_ID.Equals("Pinsp") || brh.unity_ID.Equals("Pcontrol"))
				{
					// One button serves both cap labels: PSIMV+ and NIV-ST bind it to Pinsp, every
					// other mode binds it to Pcontrol. The label text and id in idTexts[1] are set
					// together so a later translation keeps the right key.
					LangScript langScript = ApplicationManager.Instance.SceneLangScript;
					// Get the virtual mode name
					string mode = VentilatorLogic.Instance.virtualModeName;

					if (langScript != null)
					{
						if (mode.Equals("PSIMV+"))
						{
							brh.idTexts[1].T.text = langScript.GetTranslatedText("LM_LanguageID_Label_PtCapPinsp");
							brh.idTexts[1].id = "LM_LanguageID_Label_PtCapPinsp";
							brh.unity_ID = "Pinsp";
						}
						else
						{
							brh.idTexts[1].T.text = langScript.GetTranslatedText("LM_LanguageID_Label_PtCapPcontrol");
							brh.idTexts[1].id = "LM_LanguageID_Label_PtCapPcontrol";

							// If the mode is NIV-ST(CPAP spont) then show Pinsp
							if (mode.Equals("NIV-ST"))
							{
								brh.unity_ID = "Pinsp";
							}
							else
							{
								brh.unity_ID = "Pcontrol";
							}
						}
						brh.Value.text = VentilatorLogic.Instance.parameterLogic.GetParam(brh.unity_ID).GetCurrentEditValueString();
					}
				}


				// Decided before the mode list, because TI and I:E follow only the parameter
				// logic.
				bool paramIsValidForMode = _sceneParamLogic.IsParamActiveInVirtualMode(brh.unity_ID);

				//Inspiratory time and I:E are only visible in modes that use them
				if (brh.unity_ID.Equals("TI") || brh.unity_ID.Equals("I_2_E"))
				{
					brh.gameObject.SetActive(paramIsValidForMode);
					continue;
				}

				bool displayParam = true;
				bool active = true;
				// The first entry whose mode matches sets visibility and clickability; if none
				// matches, the holder is hidden.
				if (brh.validAndActiveForModes.Length > 0)
				{
					foreach (ActiveMode am in brh.validAndActiveForModes)
					{
						//looking for the virtual mode
						if (am.mode.Equals(_sceneParamLogic.VirtualVentilationMode.name))
						{
							if (CheckUnityID(brh.unity_ID))
							{
								Debug.Log(brh.unity_ID + " exists real check");
							}
							displayParam = true;
							active = am.active;
							break;
						}
						else
						{

							//hide value in other modes
							if (CheckUnityID(brh.unity_ID))
							{
								Debug.Log(brh.unity_ID + " exists virt check");
							}
							displayParam = false;
						}
					}
					brh.gameObject.SetActive(displayParam);

					// A visible button can still be non-interactable when its entry is marked
					// inactive for that mode.
					Button button = brh.gameObject.GetComponent<Button>();
					if (button != null)
					{
						button.interactable = active;
						//leave non-clickable buttons faded white
						brh.ToggleEnabled(active);
					}

				}
				else
				{
					// An empty mode list hides the holder, except the two triggers, which are left
					// as they are.
					if (brh.unity_ID.Equals("P_trigger") || brh.unity_ID.Equals("Flow_trigger"))
					{
						Debug.Log("Trigger -> " + brh.unity_ID);
					}
					else
					{
						brh.gameObject.SetActive(false);
					}
					
				}
			}
		}
	}


	/// <summary>
	/// Same rules as the virtual check, read from the running mode; the cap mode name comes from
	/// MODE_NAMES indexed by the mode ID.
	/// </summary>
	private void ActiveModeButtonCheck()
	{
		foreach (ButtonRefHolder brh in buttonRefHolders)
		{
			if (_sceneParamLogic != null)
			{
				//Set valid bool for each button to true or false
				if (string.IsNullOrEmpty(brh.unity_ID))
				{
					brh.gameObject.SetActive(false);
					continue;
				}

				// Handle cap parameter
				if (brh.unity_ID.Equals("Pinsp") || brh.unity_ID.Equals("Pcontrol"))
				{
					LangScript langScript = ApplicationManager.Instance.SceneLangScript;
					VentBackend.VentModeID modeID = VentilatorLogic.Instance.parameterLogic.GetCurrentModeID();
					string mode = VentBackend.UnityID.MODE_NAMES[(int)modeID];

					if (langScript != null)
					{
						if (mode.Equals("PSIMV+"))
						{
							brh.idTexts[1].T.text = langScript.GetTranslatedText("LM_LanguageID_Label_PtCapPinsp");
							brh.idTexts[1].id = "LM_LanguageID_Label_PtCapPinsp";
							brh.unity_ID = "Pinsp";
						}
						else
						{
							brh.idTexts[1].T.text = langScript.GetTranslatedText("LM_LanguageID_Label_PtCapPcontrol");
							brh.idTexts[1].id = "LM_LanguageID_Label_PtCapPcontrol";

							// If the active mode is NIV-ST(CPAP spont) then show Pinsp
							if (mode.Equals("NIV-ST"))
							{
								brh.unity_ID = "Pinsp";
							}
							else
							{
								brh.unity_ID = "Pcontrol";
							}
						}
						brh.Value.text = VentilatorLogic.Instance.parameterLogic.GetParam(brh.unity_ID).GetCurrentEditValueString();
					}
				}

				bool paramIsValidForMode = _sceneParamLogic.IsParamActiveInCurrentMode(brh.unity_ID);

				//Inspiratory time and I:E are only visible in modes that use them
				if (brh.unity_ID.Equals("TI") || brh.unity_ID.Equals("I_2_E"))
				{
					brh.gameObject.SetActive(paramIsValidForMode);
					continue;
				}

				bool displayParam = true;
				bool active = true;
				if (brh.validAndActiveForModes.Length > 0)
				{
					foreach (ActiveMode am in brh.validAndActiveForModes)
					{
						//looking for the active mode
						if (am.mode.Equals(_sceneParamLogic.ActiveVentilationMode.name))
						{
							displayParam = true;
							active = am.active;
							break;
						}
						else
						{
							//hide value in other modes
							displayParam = false;
						}
					}
					brh.gameObject.SetActive(displayParam);

					Button button = brh.gameObject.GetComponent<Button>();
					if (button != null)
					{
						button.interactable = active;
						//leave non-clickable buttons faded white
						brh.ToggleEnabled(active);
					}

				}
				else
				{
					if (brh.unity_ID.Equals("P_trigger") || brh.unity_ID.Equals("Flow_trigger"))
					{
						Debug.Log("Trigger -> " + brh.unity_ID);
					}
					else
					{
						brh.gameObject.SetActive(false);
					}
				}

			}
		}

	}

	/// <summary>
	/// Ignores duplicates, so one holder is never toggled twice in a pass.
	/// </summary>
	public void AddButtonRefHolder(ButtonRefHolder br)
	{
		if (!buttonRefHolders.Contains(br))
		{
			buttonRefHolders.Add(br);
		}
	}

	public void RemoveButtonRefHolder(ButtonRefHolder br)
	{
		if (buttonRefHolders.Contains(br))
		{
			buttonRefHolders.Remove(br);
		}
	}

	private bool CheckUnityID(string unityID)
	{
		if (UnityIDs.Contains(unityID)) { return true; }
		return false;
	}


	/// <summary>
	/// All holders are shown again while disabled, so other screens never see them hidden.
	/// </summary>
	private void OnDisable()
	{
		foreach (ButtonRefHolder brh in buttonRefHolders)
		{
			brh.gameObject.SetActive(true);
		}
	}



	private void OnDestroy()
	{
		EventSystemExtension.ModeChange.RemoveListener(CheckModeForButtons);
	}

	// Update is called once per frame
	void Update ()
	{
		
	}
}
