/*
 * Shows the sprite at the given index of mySprites on myImage, which falls back to this object's
 * own Image; with an empty array nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Valve.Newtonsoft.Json;
using Valve.Newtonsoft.Json.Linq;
using TMPro;


public class IconEnumerator : MonoBehaviour {
     public Image myImage;
     public Sprite[] mySprites;

    void Start()
    {
        if (myImage == null)
        {
            myImage = this.gameObject.GetComponent<Image>();
        }
    }

    public void ConvertEnumToValue(int valFromEnum)
    {
	    if (myImage != null && mySprites.Length > 0){
		    myImage.sprite = mySprites[valFromEnum];}

    }
}
