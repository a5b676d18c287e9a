/*
 * On each GUI pass, cuts a trailing ".0" or ".00" from the sibling Text. "12.0" becomes "12",
 * while "12.5" is left as it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeleteDecimal : MonoBehaviour
{
    Text myText;

    void Start()
    {
        myText = GetComponent<Text>();
    }

    void OnGUI()
    {
        if (myText.text.Contains("."))
        {
            if (myText.text.EndsWith(".0") || myText.text.EndsWith(".00"))
            {
                string text = myText.text;

                string[] split = text.Split('.');

                myText.text = split[0];
            }
        }
    }
}
