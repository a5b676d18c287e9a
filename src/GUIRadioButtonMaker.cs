using UnityEngine;

/// <summary>
/// Both lifecycle methods and CreateFromStrings are empty, so this component creates nothing.
/// </summary>
public class GUIRadioButtonMaker : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void CreateFromStrings(string[] textContent)
    {
    }
}
