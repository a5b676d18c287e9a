using UnityEngine;
using UnityEngine.UI;

//This script exists because it was the primary UI for displaying patient height, either cm or inches depending on user perference and physical area and area ratio.
//We indentify the gameobject's Text component here, and retrieve the current param value from the simulationManager
[RequireComponent(typeof(Text))]
public class GetValueForText : MonoBehaviour, IUpdatableValueString
{
    //Value which is the param we will need to retrieve, 
    public string Value_ID;

    //Gets the attached text component on the gameobject.
    private Text myText;

    private void Start()
    {
        // Height_cm and Height_inch are swapped to match the unit preference before registering,
        // because ID() is read by the manager.
        if (Value_ID == "Height_cm" && PlayerPrefs.GetString("cmCode") == "inches")
        {
            Value_ID = "Height_inch";
        }
        else if (Value_ID == "Height_inch" && PlayerPrefs.GetString("cmCode") == "cm")
        {
            Value_ID = "Height_cm";
        }

        myText = gameObject.GetComponent<Text>();
        VentilatorLogic simulationManager = FindObjectOfType<VentilatorLogic>();
        // After registering, the manager calls UpdateValue once per breath for this ID.
        simulationManager.RegisterUpdatableString(this, VentilatorLogic.TimingType.PerBreath);
    }

    //Pretty standard string interface control, allows us to update the text when a string is sent and add it to a list of strings to update.
    public void UpdateValue(string newValue)
    {
        myText.text = newValue;
    }

    public string ID()
    {
        return Value_ID;
    }
}
