/*
 * Shows the listed objects while the Button is not interactable and hides them while it is. The
 * first object's active state decides when to switch, and then all objects are switched together,
 * so the list should start in a single state. In Start, the component removes itself when the list
 * is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using Valve.Newtonsoft.Json;
using Valve.Newtonsoft.Json.Linq;
using TMPro;


[RequireComponent(typeof(Button))]
public class InteractableSwapEnable : MonoBehaviour {

    private Button _myButton;

    public GameObject[] myGameObjectsToActivate;


    void Start()
    {
        _myButton = this.gameObject.GetComponent<Button>();
        if (myGameObjectsToActivate.Length <= 0)
        {
            Destroy(this);
            Debug.LogError("The interaction activate swap has no objects to activate{0}", this.gameObject);
        }
    }


    void Update()
    {
        if (!myGameObjectsToActivate[0].activeSelf && !_myButton.interactable)
        {
            foreach (GameObject g in myGameObjectsToActivate)
            {
                g.SetActive(true);
            }
            
        }
        else if (myGameObjectsToActivate[0].activeSelf && _myButton.interactable)
        {
            foreach (GameObject g in myGameObjectsToActivate)
            {
                g.SetActive(false);
            }
        }
    }

}
