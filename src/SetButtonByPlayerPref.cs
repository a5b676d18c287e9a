/*
 * Restores a radio button choice stored in PlayerPrefs. It clicks, through the RadioButtonManager,
 * each button whose object name ends with the stored string.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetButtonByPlayerPref : MonoBehaviour
{
    public string PlayerPrefCode; // For Button val name

    public RadioButtonManager RBM;

    // Use this for initialization
    void Start()
    {
        if (RBM == null)
        {
            RBM = this.gameObject.GetComponent<RadioButtonManager>();
        }
        SortRadioButtons();
    }

    public void SortRadioButtons()
    {
        if (PlayerPrefs.HasKey(PlayerPrefCode))
        {
            foreach (var item in RBM.MyRadioButtons)
            {
                // Every matching button is clicked in list order, so when several suffixes match,
                // the last match is clicked last.
                if (item.gameObject.name.EndsWith(PlayerPrefs.GetString(PlayerPrefCode)))
                {
                    RBM.ButtonClicked(item);
                }
            }
        }
    }
}
