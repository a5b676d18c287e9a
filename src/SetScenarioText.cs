/*
 * Fills the title and description texts. At start it uses the assigned text assets when present;
 * later it uses the public setters, each of which does nothing when its target Text is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetScenarioText : MonoBehaviour
{
    public Text TitleText;
    public Text ScenarioText;
    public TextAsset scenarioTextTITLEAssetTEMP;
    public TextAsset scenarioTextDESCRIPTIONAssetTEMP;

    // Use this for initialization
    void Start()
    {
        // Each asset is optional and applied independently.
        if (scenarioTextTITLEAssetTEMP != null)
        {
            SetScenarioTitle(scenarioTextTITLEAssetTEMP.text);
        }
        if (scenarioTextDESCRIPTIONAssetTEMP != null)
        {
            SetScenarioDescription(scenarioTextDESCRIPTIONAssetTEMP.text);
        }
    }
    public void SetScenarioTitle(string title)
    {
        if (TitleText != null)
        {
            TitleText.text = title;
        }
    }

    public void SetScenarioDescription(string description)
    {
        if (ScenarioText != null)
        {
            ScenarioText.text = description;
        }
    }
}
