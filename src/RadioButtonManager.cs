/*
 * Makes a set of Buttons act as radio buttons. The clicked one becomes non-interactable to mark it
 * as selected, and all others become interactable. Start chooses its setup from the GameObject's
 * name: it hooks click listeners for one object, and reorders and filters the array by name suffix
 * for two others. It then selects the first button when bDefaultSet is on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RadioButtonManager : MonoBehaviour
{
    public enum Gender
    {
        None,
        Male,
        Female
    }

    public Button[] MyRadioButtons;
    public bool bDefaultSet = true;


    /// <summary>
    /// Rebuilds MyRadioButtons in the order of names, keeping only buttons whose name ends with one
    /// of them. A button matching several suffixes is added once per match, and a suffix with no
    /// match only logs an error.
    /// </summary>
    public void SetIndexOrder(string[] names)
    {
        List<Button> tempList = new List<Button>();

        List<string> tempNames = new List<string>();
        tempNames.AddRange(names);

        for (int i = 0; i < tempNames.Count; i++)
        {
            bool matchesName = false;
            foreach (Button x in MyRadioButtons)
            {
                if (x.name.EndsWith(tempNames[i]))
                {
                    tempList.Add(x);
                    matchesName = true;
                }
            }
            if (!matchesName)
            {
                Debug.LogError("No matched for string: " + tempNames[i]);
            }
        }

        MyRadioButtons = tempList.ToArray();

    }

    /// <summary>
    /// Clicks on buttons outside the array change nothing.
    /// </summary>
    public void ButtonClicked(Button bWasClicked)
    {
        List<Button> btemp = new List<Button>();
        btemp.AddRange(MyRadioButtons);
        if (btemp.Contains(bWasClicked))
        {
            foreach (Button x in btemp)
            {
                if (x == bWasClicked)
                {
                    x.interactable = false;
                }
                else
                {
                    x.interactable = true;
                }
            }
        }
    }
    // Use this for initialization
    void Start()
    {
        if (this.gameObject.name == "Confirm ")
        {
            foreach (Button x in MyRadioButtons)
            {
                // The local copy gives each lambda its own captured button.
                Button tempButton = x;
                x.onClick.AddListener(() => { ButtonClicked(tempButton); });
            }
        }

        if (this.gameObject.name == "Popup Standby Adult")
        {
            string[] genderNames = { " Male", " Female" };
            SetIndexOrder(genderNames);
        }
        if(this.gameObject.name == "Tab AdultPed")
        {
            string[] tabSuffixes = { "1" };
            SetIndexOrder(tabSuffixes);
        }

        if (bDefaultSet && MyRadioButtons.Length > 0)
        {
            ButtonClicked(MyRadioButtons[0]);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
