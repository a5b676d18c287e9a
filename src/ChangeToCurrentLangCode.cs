/*
 * On start, shows the saved language code, selects the matching dropdown option and refreshes
 * every LangScript; later dropdown changes refresh one found LangScript.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeToCurrentLangCode : MonoBehaviour {

    private Text myText;

    public Dropdown d;

    
    static UnityEngine.Events.UnityAction<int> fv;

    void Start()
    {
        d.onValueChanged.AddListener(delegate {
            // FindObjectOfType refreshes a single LangScript, unlike the loop below.
            FindObjectOfType<LangScript>().LangChanged();
        });

        myText = gameObject.GetComponent<Text>();
        if (myText != null) {
            // Falls back to "enGB" when no code has been saved.
            myText.text = PlayerPrefs.GetString ("langCode", "enGB");
            for (int i = 0; i < d.options.Count; i++) {
                if (d.options [i].text == myText.text) {
                    d.value = i;
                }
            }
            LangScript[] langScripts = GameObject.FindObjectsOfType<LangScript>();
            foreach (LangScript langScript in langScripts)
            {
                langScript.LangChanged();
            }
        }
    }
}
