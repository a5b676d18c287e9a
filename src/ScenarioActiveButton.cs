/*
 * A radio-group entry for the RadioManagerActivables found on a parent object. It starts with
 * inactive colors and sprite and registers itself with the manager, at presetIndex when that is 0
 * or more. It then forwards clicks of its child Button to the manager. It follows the manager's
 * inverted convention: Activate(false) shows the activated colors and sprite, and Activate(true)
 * shows the inactive ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScenarioActiveButton : MonoBehaviour, IActivatable
{
    public MaskableGraphic[] graphicsToColorChange;
    public Color cInactiveColor;
    public Color cActivatedColor;
    public Sprite sInactiveSprite;
    public Sprite sActiveSprite;
    public Image iSpriteChange;

    private Button myButton;
    public RadioManagerActivables parentRadioButtonManager;

    /// <summary>
    /// -1 registers by appending. A value of 0 or more asks the manager to place this entry at that
    /// slot.
    /// </summary>
    public int presetIndex = -1;

    public void RadioButtonClicked()
    {
        if(parentRadioButtonManager != null)
        {
            parentRadioButtonManager.ActivatableClicked(this);
        }
    }

    // Use this for initialization
    void Start()
    {
        foreach (MaskableGraphic x in graphicsToColorChange)
        {
            x.color = cInactiveColor;
        }
        if (iSpriteChange != null)
        {
            iSpriteChange.sprite = sInactiveSprite;
        }

        myButton = this.gameObject.GetComponentInChildren<Button>();

        // Overwrites any inspector-assigned manager with the nearest one up the hierarchy.
        // Registration and click forwarding happen only when one is found.
        parentRadioButtonManager = this.gameObject.GetComponentInParent<RadioManagerActivables>();

        if (parentRadioButtonManager != null)
        {
            if (presetIndex > -1)
            {
                parentRadioButtonManager.RegisterRadioButton(this, presetIndex);
            }
            else
            {
                parentRadioButtonManager.RegisterRadioButton(this);
            }


            myButton.onClick.AddListener(RadioButtonClicked);
        }
    }

    public void Activate(bool bActive)
    {
        if (!bActive)
        {
            ChangeActivatedColors();
            ChangeToActiveSprite();
        }
        else
        {
            ChangeToInactiveColors();
            ChangeToInactiveSprite();
        }
    }

    private void ChangeActivatedColors()
    {
        foreach (MaskableGraphic x in graphicsToColorChange)
        {
            x.color = cActivatedColor;
        }
    }

    private void ChangeToActiveSprite()
    {
        if (iSpriteChange != null)
        {
            iSpriteChange.sprite = sActiveSprite;
        }
    }

    private void ChangeToInactiveColors()
    {
        foreach (MaskableGraphic x in graphicsToColorChange)
        {
            x.color = cInactiveColor;
        }
    }

    private void ChangeToInactiveSprite()
    {
        if (iSpriteChange != null)
        {
            iSpriteChange.sprite = sInactiveSprite;
        }
    }
}
