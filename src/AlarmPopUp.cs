/*
 * Holds the popup's title, body text and blocking object for alarm entries.
 */
using UnityEngine;
using UnityEngine.UI;


public class AlarmPopUp : MonoBehaviour
{
    public Text popUpText;
    public Text popUpTitle;
    public GameObject BlockObject;
}
