/*
 * Instantiates a prefab under a parent at a fixed sibling index, and does nothing if either
 * reference is missing.
 */
using UnityEngine;

public class CreateContentItemFromPrefab : MonoBehaviour
{

    public Transform Parent;
    public GameObject childPrefab;
    public int SetSiblingIndex = 1;


    public void InstantiateChild()
    {
        if (Parent != null && childPrefab != null)
        {
            GameObject child = Instantiate(childPrefab);
            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // new parent.
            child.transform.SetParent(Parent, false);
            child.transform.SetSiblingIndex(SetSiblingIndex);
        }
    }
}
