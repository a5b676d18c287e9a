/*
 * Creates one child instance of the gLung prefab on Start; later MakeLung calls add nothing while
 * that instance exists.
 */
using UnityEngine;

public class MakeLungTest : MonoBehaviour {
    public GameObject gLung;
    GameObject currentLung;
    // Use this for initialization
    void Start () {
        MakeLung();
    }

    public void MakeLung()
    {
        if (gLung != null && currentLung == null)
        {
            currentLung = GameObject.Instantiate(gLung);
            // Passing false keeps the prefab's local transform values instead of preserving its
            // world position.
            currentLung.transform.SetParent(gameObject.transform, false);
        }
    }
}
