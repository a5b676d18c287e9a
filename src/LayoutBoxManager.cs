/*
 * ActivateLayoutBox activates the box at the given index and deactivates all the others. A
 * negative index changes nothing, and an index equal to the count hides every box.
 */
using UnityEngine;
using System.Collections.Generic;

public class LayoutBoxManager : MonoBehaviour {

[SerializeField]
public List<GameObject> LayoutBox;

	// Use this for initialization
	void Start () 
	{
	}

public void ActivateLayoutBox(int index)
{
    if (index > -1 && index <= LayoutBox.Count)
    {
        for (int i = 0; i < LayoutBox.Count; i++)
        {
            if (index == i)
            {
                LayoutBox[i].SetActive(true);
            }
            else
            {
                LayoutBox[i].SetActive(false);
            }
        }
    }
}
}
