/*
 * Maps mode-selection buttons to mode names and confirms the chosen one, either as the virtual
 * ventilation mode or as the active mode. Each mapped button's click records it through
 * SetLastButtonClicked, which greys out this confirm button when the chosen mode is already
 * active. CatchButtonClick translates the chosen name into a label and pushes it to the parameter
 * logic. On each enable, the button mapped to the currently active mode is reselected and passed
 * to the RadioButtonManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ConfirmMode : MonoBehaviour {

    public ButtonRefList myBRL;
	public ButtonToString [] BS;
    public Text tToChange;
    public TextMeshProUGUI alttToChange;
    public bool bDefaultFirstofArray;
	/// <summary>
	/// Button to mode name; if a button appears twice in BS, the later name wins.
	/// </summary>
	Dictionary<Button, string> ModeParam = new Dictionary<Button, string> ();

	Button _myButton;
	Text _myText;
	/// <summary>
	/// Set after the first setup, so Start and OnEnable, which run identical setup code, attach
	/// listeners only once.
	/// </summary>
	bool started;
    public bool changesVirtual = true;
    RadioButtonManager myRBManager;
	Button currentButton;

	public bool C6_ModeManager;

    public Color enabledTextColor = new Color(255,255,255);
    public Color disabledTextColor = new Color32(21, 55, 104, 255);

    void Start()
    {
        
        if (!started)
        {
            _myButton = gameObject.GetComponent<Button>();
            _myText = GetComponentInChildren<Text>();

            foreach (ButtonToString bs in BS)
            {
                ModeParam[bs.b] = bs.s;
                Button tempButton = bs.b;
                // Each listener captures its own button, so a click records exactly that button as
                // current.
                bs.b.onClick.AddListener(() => { SetLastButtonClicked(tempButton); });
            }

            // With bDefaultFirstofArray, the first entry is selected and confirmed immediately
            // during setup.
            if (bDefaultFirstofArray)
            {
                if (BS.Length > 0)
                {

                    SetLastButtonClicked(BS[0].b);
                    CatchButtonClick();

                }
            }
            
            started = true;
        }
    }

	void OnEnable()
	{
		if (!started)
		{
            _myButton = gameObject.GetComponent<Button>();
            _myText = GetComponentInChildren<Text>();

            foreach (ButtonToString bs in BS)
			{
				ModeParam[bs.b] = bs.s;
				Button tempButton = bs.b;
				bs.b.onClick.AddListener(() => { SetLastButtonClicked(tempButton); });
            }

            if (bDefaultFirstofArray)
            {
                if (BS.Length > 0)
                {

                    SetLastButtonClicked(BS[0].b);
                    CatchButtonClick();

                }
            }

			started = true;
		}

		// If several buttons map to the active mode name, the last one enumerated wins.
		Button foundCorrectButton = null;
		string curModeName = VentilatorLogic.Instance.activeModeName;

		foreach (Button b in ModeParam.Keys)
		{
			if (ModeParam[b] == curModeName)
			{
				foundCorrectButton = b;
			}
		}

		if (foundCorrectButton != null)
		{
			SetLastButtonClicked(foundCorrectButton);

            // The RadioButtonManager is looked up lazily here; SetLastButtonClicked uses it only
            // after it has been cached by this lookup.
            if (myRBManager == null)
            {
                myRBManager = gameObject.GetComponent<RadioButtonManager>();

            }
            if (myRBManager != null)
            {
                myRBManager.ButtonClicked(foundCorrectButton);
            }

		}
	}

	public void SetLastButtonClicked(Button b)
	{
		currentButton = b;

		if (ModeParam.ContainsKey(currentButton))
		{
            // Confirming the mode that is already active is blocked by greying out and disabling
            // this button.
            if (VentilatorLogic.Instance.activeModeName == ModeParam[currentButton])
            {
                SetButtonInactive();
            }
            else
            {
                // Under C6_ModeManager, the radio group also follows a pick of a different mode.
                if (C6_ModeManager && myRBManager != null)
                {
                    myRBManager.ButtonClicked(b);
                }
                SetButtonActive();
            }

        }
	}

    void SetButtonActive()
    {
        if (_myText != null)
        {
            _myText.color = enabledTextColor;
        }
        if (_myButton != null)
        {
            _myButton.interactable = true;

        }
    }
    
    void SetButtonInactive()
    {
        if (_myText != null)
        {
            _myText.color = disabledTextColor;
        }
        if (_myButton != null)
        {
            _myButton.interactable = false;
        }
    }

    public void CatchButtonClick()
    {
        // Defaults to the current virtual mode name and is overridden when a mapped button has
        // been chosen.
        string modeName = VentilatorLogic.Instance.parameterLogic.VirtualVentilationMode.name;
        if (currentButton != null && ModeParam.ContainsKey(currentButton))
        {
            modeName = ModeParam[currentButton];
        }

        // Nothing is confirmed unless one of the two labels is assigned; the Text label takes
        // precedence over the TextMeshPro one.
        if (tToChange || alttToChange)
        {
            // LangScript is located by a scene search on every call.
            LangScript LANG = FindObjectOfType<LangScript>();
            if (tToChange)
            {
                tToChange.text = LANG.GetModeNameTranslation(modeName);
            }
            else
            {
                alttToChange.text = LANG.GetModeNameTranslation(modeName);
            }
            // When changesVirtual is true, only the virtual mode changes; when false, the mode
            // becomes active and the event sequence below runs.
            if (changesVirtual)
            {
                VentilatorLogic.Instance.parameterLogic.SetVirtualVentilationMode(modeName);
                if (myBRL != null)
                {
                    myBRL.CheckModeForButtons();
                }
            }
            else
            {
                // this path actually sets a new mode
				VentilatorLogic.Instance.parameterLogic.SetActiveVentilationMode(modeName);

                EventSystemExtension.TriggerUserModeChange(true); //needed to 'reactivate' setting of SetActiveVentilationMode Parameters (under the hood mode is reset to old parameter settings when fixed by backup when closing settings page)
                EventSystemExtension.TriggerBackUp(false); // needed as there would be 'old' parameters down the way disabling SetActiveVentilationMode somewhere. The structure of the mode algorithm negates to deactivate it with only one (false) trigger call directly... Setting should be fixed in ModeManager rework one time..
                EventSystemExtension.TriggerUserModeChange(false); // same prinicple to leave the setting unchanged when opening up a file...

                if (myBRL != null)
                {
                    myBRL.CheckModeForButtons();
                }
            }
        }

    }

}
