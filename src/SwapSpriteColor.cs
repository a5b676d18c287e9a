/*
 * Every frame, while a parent button is assigned, tints the image with the active colour when the
 * button is interactable and the passive colour otherwise, so direct SetToActive or SetToPassive
 * calls last only until the next Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwapSpriteColor : MonoBehaviour {
    [SerializeField]
    Image img_myImage;
    [SerializeField]
    Button btn_parentButton;

    [SerializeField]
    Color col_active = Color.white;
    [SerializeField]
    Color col_passive = Color.white;

    void Update() {
        if (btn_parentButton) {
            UpdateState();
        }
    }

    void UpdateState() {
        if (btn_parentButton.interactable) {
            SetToActive();
        } else {
            SetToPassive();
        }
    }

    public void SetToActive() {
        img_myImage.color = col_active;
    }

    public void SetToPassive() {
        img_myImage.color = col_passive;
    }
}
