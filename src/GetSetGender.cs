using ValnoLor;
using UnityEngine;
using UnityEngine.UI;



//Updated version of the script which sets the current gender value of the model
public class GetSetGender : MonoBehaviour
{
    //0 is male 1 is female
    public int setToGender;
    private Button myButton;
    public TranslateRefHolder myGenderTranslatorRef;

    /// <summary>
    /// i_curGender and OnGenderChange are static, so they are shared by every gender button.
    /// </summary>
    public static int i_curGender = 0;

    public static event System.Action<int> OnGenderChange;
    //When the script initially starts we get the button component attached so can interact with it via the script and
    //check to make sure it is not the current state (has been pressed) if it is, we disable its ability to be pressed.
    private void Start()
    {
        myButton = gameObject.GetComponent<Button>();
        // The button for the gender already set is made non-interactable, so the two buttons act
        // like a radio pair.
        if (VentilatorLogic.Instance.parameterLogic.GetGender() == setToGender)
        {
            if (myButton != null)
            {
                myButton.interactable = false;
            }
        }
        else if (myButton != null)
        {
            myButton.interactable = true;
        }

        //Because this is some UI functionality and GameLogic is a singleton if we add a listener for a particlar event
        //we trigger a function when it happens. There are two, we wanted to ensure the preference is inserted into the model
        //items. So if an ventilator option, or clinical scenario changes we force the ventilator to reset to this value.
        EventSystemExtension.ChangeScenario.AddListener(CheckGender);
        // Both events re-run CheckGender so the buttons follow gender changes made by scenarios or
        // parameter refreshes.
        EventSystemExtension.ParamRefresh.AddListener(CheckGender);
    }

    //Called everytime the page is enabled, makes sure the gender preference is checked.
    private void OnEnable()
    {
        CheckGender();
    }

    //Clears all references to this scripts
    private void OnDestroy()
    {
        EventSystemExtension.ChangeScenario.RemoveListener(CheckGender);
        EventSystemExtension.ParamRefresh.RemoveListener(CheckGender);
    }

    //When called enables or disables the button in the interface depending on whether the value has been changed or not.
    public void CheckGender()
    {
        i_curGender = VentilatorLogic.Instance.parameterLogic.GetGender();
        OnGenderChange?.Invoke(i_curGender);
        if (VentilatorLogic.Instance.parameterLogic.GetGender() == setToGender)
        {
            if (myButton != null)
            {
                myButton.interactable = false;

            }
        }
        else if (myButton != null)
        {
            myButton.interactable = true;
        }

        if(myGenderTranslatorRef != null)
        {
            // The label shows the model's current gender, not this button's. Values other than 0
            // and 1 keep the previous id but still refresh the text.
            if(VentilatorLogic.Instance.parameterLogic.GetGender() == 0)
            {
                myGenderTranslatorRef.id = "LM_LanguageID_Label_BtnGenderMale";
            }
            else if (VentilatorLogic.Instance.parameterLogic.GetGender() == 1)
            {
                myGenderTranslatorRef.id = "LM_LanguageID_Label_BtnGenderFemale";
            }

            myGenderTranslatorRef.TextRequiresChange();
        }
    }

    //This is called from the OnClick UI event of the button the script is attached to (the normal in game interface design)
    //when the user interacts with it, it sets the gender value in the ventilator model.
    //If we are in standby mode it also changes the initial patient parameter of the model.
    public void SetGender()
    {
        VentilatorLogic.Instance.parameterLogic.SetGender(setToGender);
        // In Standby the initial patient parameter is changed too, so the gender also applies when
        // the model starts.
        if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Standby))
        {
            VentilatorLogic.Instance.patientModel.modifyInitialParameter("gender", setToGender);
        }
    }
}
