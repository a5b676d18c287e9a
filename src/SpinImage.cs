/*
 * Spins this object about its Z axis while an Image is present, turning speed degrees per physics
 * step, so 10 at a 0.02 s step gives 500 degrees per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinImage : MonoBehaviour
{
    Image myImage;

    public float speed = 10;
    // Use this for initialization
    void Start()
    {
        if (myImage == null)
        {
            myImage = this.gameObject.GetComponent<Image>();
        }
    }

    void FixedUpdate()
    {
        if (myImage != null)
        {
            myImage.gameObject.transform.Rotate(new Vector3(0, 0, speed));
        }
    }
}
