using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//if we develop a button that can be resued as an parameter element, I think
//we'll need a speicfic class to hold it together
[RequireComponent(typeof(Button))]
public class ElementButton : MonoBehaviour
{

    public Button button;
    public Text readThisName;
    public CreateScrollList myScrollList;
    public string Type;
    public Image myImage;
    public Item myItem;
    int iNumWrong = 0;
    Button myButton;
    public bool bCenterScrollOnItem;
    public bool hidden = false;
    int hiddenEBs = 0;
    public ScrollRect scroll;
    public Transform scrollContentTransform;

    // Use this for initialization
    void Start()
    {
        myButton = this.gameObject.GetComponent<Button>();

        myButton.onClick.AddListener(SendCall);

        //if it's a tab control, ask for the parent's scroll component so we can move the contents of the tabs
        if (bCenterScrollOnItem)
        {
            // Requires a ScrollRect on a parent whenever bCenterScrollOnItem is set. Hidden
            // buttons are counted once here, so later changes to hidden are not picked up.
            scroll = this.gameObject.GetComponentInParent<ScrollRect>();
            foreach (Transform child in scroll.content.transform)
            {
                ElementButton foundButtons = child.gameObject.GetComponentInChildren<ElementButton>();
                if (foundButtons != null)
                {
                    if (foundButtons.hidden)
                    {
                        hiddenEBs = hiddenEBs + 1;
                    }
                }
            }
        }
    }

    //IF WE DEVELOP A REUSABLE PARAMITERELEMENT, THIS MIGHT BE USEFUL
    public void SendCall()
    {
        if (bCenterScrollOnItem && scroll!=null)
        {
            if(scrollContentTransform == null)
            {
                // When no content transform is assigned, this button's own sibling position is
                // used for scrolling.
                scrollContentTransform = this.transform;
            }
            ShowInTabControl();
        }

    }

    void ShowInTabControl()
    {
        // Hidden buttons are left out of both the index and the count. Example: index 3 of 10
        // children with 2 hidden gives 1/8, so the vertical position is 0.875. If every child is
        // hidden, this divides by zero.
        float toScrollTo = (float)(scrollContentTransform.GetSiblingIndex() - hiddenEBs) / (float)((scroll.content.transform.childCount) - hiddenEBs);
        scroll.verticalNormalizedPosition = (1.0f - toScrollTo);
    }

}
