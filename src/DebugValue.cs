/*
 * Shows and edits one custom-mode float on the patient model, named by str_modToDebug: Start puts
 * the name in the title, Update writes the current value to this object's Text every frame, and
 * AdjustValue writes a new value.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugValue : MonoBehaviour
{
    [SerializeField]
    private InputField txt_input;

    [SerializeField]
    private Text txt_titleText;

    private Text txt_myText;

    [SerializeField]
    private string str_modToDebug = string.Empty;

    // Use this for initialization
    void Start()
    {
        this.txt_myText = GetComponent<Text>();
        this.txt_titleText.text = str_modToDebug;
    }

    // Update is called once per frame
    void Update()
    {
        this.txt_myText.text = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToDebug).ToString();
    }

    /// <summary>
    /// Adjusts the debugged value and clears the input text field
    /// </summary>
    /// <param name="newValue">value debugged</param>
    public void AdjustValue(string newValue)
    {
        // Takes the argument when it is non-empty, otherwise the input field's text; parsing uses
        // the current culture, text that does not parse changes nothing, and the field is cleared
        // either way.
        float customModeValue = 0.0f;

        if (!string.IsNullOrEmpty(newValue))
        {
            if (float.TryParse(newValue, out customModeValue))
            {
                VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(this.str_modToDebug, customModeValue);
            }

            this.txt_input.text = string.Empty;
        }
        else
        {
            if (float.TryParse(this.txt_input.text, out customModeValue))
            {
                VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(this.str_modToDebug, customModeValue);
            }

            this.txt_input.text = string.Empty;
        }        
    }
}
