/*
 * When enabled under a parent whose name ends in "(Clone)", sets this object's Scrollbar from the
 * selection of the GameObject named "TrendsDropdown", then sets the same value again 0.05 seconds
 * later through DelayedSet.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EventSensitiveScrollRect : MonoBehaviour
{
    private Dropdown dd_trends;
    private Scrollbar scrl_trends;
    private bool b_isCorrectObject = false;
    [SerializeField]
    private float targetValue = 0f;

    void OnEnable ()
    {
        if(gameObject.transform.parent.name.EndsWith("(Clone)"))
        {
            scrl_trends = GetComponent<Scrollbar>();
            dd_trends = GameObject.Find("TrendsDropdown").GetComponent<Dropdown>();
            // Maps the dropdown index onto the scrollbar, using the option count minus two as
            // divisor: with 6 options, index 0 gives 1 and index 2 gives 0.5.
            float targetScrollbarValue = 1-(float)dd_trends.value/(dd_trends.options.Count - 2);
            Debug.Log(targetScrollbarValue);
            scrl_trends.value = targetScrollbarValue;
            targetValue = targetScrollbarValue;
            Invoke("DelayedSet",0.05f);
        }
    }

    void DelayedSet()
    {
        scrl_trends.value = targetValue;
    }
}
