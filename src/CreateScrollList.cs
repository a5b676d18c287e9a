/*
 * Builds a scroll list of ElementButton entries from Item records. Each entry is instantiated from
 * a prefab under the content panel, named after the item's key, labelled with its readable name
 * and linked back to this list and its item. currentElements tracks the spawned buttons so
 * ClearElementList can destroy them, while FillList replaces the item data before
 * PopulateElementList runs. Single entries can be added at runtime with a key built from a name
 * and the instance ID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

[System.Serializable]
public class Item
{
    public string readableName;
    public string keyName;
    public Sprite mySprite;

    /// <summary>
    /// Returns keybase, an underscore and a random GUID in Base64 with '=' and '+' removed; the 16
    /// GUID bytes give 24 characters, so the suffix is 22 characters, or fewer when '+' occurred.
    /// </summary>
    public string MakeKeyFromString(string keybase)
    {
        Guid g = Guid.NewGuid();
        string gString = Convert.ToBase64String(g.ToByteArray());
        gString = gString.Replace("=", string.Empty);
        gString = gString.Replace("+", string.Empty);

        gString = keybase + "_" + gString;
        return gString;
    }


}


public class CreateScrollList : MonoBehaviour
{

    public bool bHideFirstButton;
    public string ActivatedMode;
    public string key;
    public GameObject hiddenFirstElementButton;
    public GameObject sampleElementButton;
    public Sprite activeSprite;
    public List<Item> itemList;
    public Transform contentPanel;

    public bool bPopulateAtStart;

    private List<ElementButton> currentElements = new List<ElementButton>();


    void Start()
    {
        if (bPopulateAtStart)
        {

            PopulateElementList();
        }
    }




    public void PopulateElementList()
    {
        for (int i = 0; i < itemList.Count; i++)
        {

            Item currentItem = itemList[i];

            GameObject newItemButton;

            // With bHideFirstButton and a hidden prefab set, only index 0 uses the hidden prefab
            // and all later items use the sample prefab.
            if (bHideFirstButton && hiddenFirstElementButton != null && i == 0)
            {
                newItemButton = Instantiate(hiddenFirstElementButton);
            }
            else
            {
                newItemButton = Instantiate(sampleElementButton);
            }

            newItemButton.transform.SetParent(contentPanel, false);
            ElementButton elb = newItemButton.GetComponent<ElementButton>();
            // The ElementButton may sit on the prefab root or on one of its children.
            if (elb == null)
            {
                elb = newItemButton.GetComponentInChildren<ElementButton>();
            }
            Button b = newItemButton.GetComponentInChildren<Button>();
            // The button, label and ElementButton objects are all renamed to the key, so each can
            // be found by key in the hierarchy.
            b.gameObject.name = currentItem.keyName;
            elb.readThisName.text = currentItem.readableName;
            elb.readThisName.gameObject.name = currentItem.keyName;
            elb.gameObject.name = currentItem.keyName;
            elb.myScrollList = this;
            elb.myItem = currentItem;
            if (activeSprite != null)
            {
                b.GetComponent<Image>().sprite = activeSprite;
            }
            if (elb.myImage != null && currentItem.mySprite != null)
            {
                elb.myImage.sprite = currentItem.mySprite;
            }


            currentElements.Add(elb);

            // Scale is reset to one after parenting.
            newItemButton.transform.localScale = new Vector3(1, 1, 1);



        }

    }

    public void RemoveElementButton(ElementButton eb)
    {
        // Only stops tracking the entry; its object is not destroyed here.
        currentElements.Remove(eb);

    }


    // clears out the element that is displayed above the 'sensor' button area, by deleting it from the scroll list
    public void ClearElementList()
    {
        foreach (ElementButton el in currentElements)
        {
            Destroy(el.gameObject);
        }

        currentElements.Clear();

        // Because FillList stores the caller's list by reference, clearing itemList also empties
        // that caller's list.
        itemList.Clear();

    }

    // fills the current List with the items given by preferably the parent ScrollArea
    public void FillList(List<Item> myItems)
    {
        // Stores the reference, not a copy; PopulateElementList must be called afterwards to
        // create buttons.
        itemList = myItems;


    }

    public void AddSingleCloneWithNewName(string name, int siblingIndex = 0)
    {
        Item newItem = new Item();

        newItem.readableName = name;

        // The new item borrows the first item's sprite when one exists.
        if (itemList.Count > 0)
        {
            newItem.mySprite = itemList[0].mySprite;

        }

        GameObject newItemButton = Instantiate(sampleElementButton);
        // Key example: name "Mode" with instance ID -1234 gives "Mode-1234".
        newItem.keyName = name + newItemButton.GetInstanceID();
        newItemButton.transform.SetParent(contentPanel, false);
        ElementButton elb = newItemButton.GetComponent<ElementButton>();
        Button b = newItemButton.GetComponentInChildren<Button>();
        b.gameObject.name = newItem.keyName;
        elb.readThisName.text = newItem.readableName;
        elb.readThisName.gameObject.name = newItem.keyName;
        elb.gameObject.name = newItem.keyName;
        elb.myScrollList = this;
        elb.myItem = newItem;
        if (activeSprite != null)
        {
            b.GetComponent<Image>().sprite = activeSprite;
        }
        if (elb.myImage != null && newItem.mySprite != null)
        {
            elb.myImage.sprite = newItem.mySprite;
        }


        currentElements.Add(elb);
        // The sibling index places the entry in the panel, and 0 puts it first.
        elb.transform.SetSiblingIndex(siblingIndex);

        newItemButton.transform.localScale = new Vector3(1, 1, 1);


    }

    public void AddSingleCloneWithNewName(Text name)
    {
        // With existing entries the clone goes to index 1, just after the first entry; an empty
        // list puts it at 0.
        if (currentElements.Count > 0)
        {
            AddSingleCloneWithNewName(name.text, 1);
        }
        else
        {
            AddSingleCloneWithNewName(name.text, 0);
        }

    }

    public void RegisterScrollList()
    {
    }

    void OnDestroy()
    {
    }

}
