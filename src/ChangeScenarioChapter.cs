using UnityEngine;

public class ChangeScenarioChapter : MonoBehaviour {
    public Chapter myChap;
    /// <summary>
    /// Sets the next that should be sent through
    /// </summary>
    /// <param name="sForText">text to display</param>
    /// <param name="chapInt">chapter count</param>
    public void SetMyChapter(string sForText, int chapInt)
    {
        // myChap is a struct or class field. If it is unassigned and a class, this throws.
        myChap.sChapter = sForText;
        myChap.iChapter = chapInt;
    }
    /// <summary>
    /// This logs the selected chapter
    /// </summary>
    public void ChangeToMyChapter()
    {
        // This only logs. No chapter change is triggered here.
        if (myChap.sChapter != null)
        {
            Debug.Log("Change to my scenario chapter " + myChap.sChapter + " my chapter int " + myChap.iChapter);
        }
    }

}
