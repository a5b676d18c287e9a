/*
 * Shows the male or female sprite on this Image to match the gender from the ventilator's
 * parameter logic. It refreshes at start, on enable, and whenever the scenario changes or
 * parameters refresh; the listeners added in Start are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetGenderSprite : MonoBehaviour
{
    private Image myImage;
    public Sprite MaleSprite;
    public Sprite FemaleSprite;

    // Use this for initialization
    void Start()
    {
        if (myImage == null)
        {
            myImage = this.gameObject.GetComponent<Image>();
        }

        EventSystemExtension.ChangeScenario.AddListener(CheckGender);
        EventSystemExtension.ParamRefresh.AddListener(CheckGender);

        CheckGender();
    }

    void OnEnable()
    {
        CheckGender();
    }

    void OnDestroy()
    {
        EventSystemExtension.ChangeScenario.RemoveListener(CheckGender);
        EventSystemExtension.ParamRefresh.RemoveListener(CheckGender);
    }

    void CheckGender()
    {
        // OnEnable can run before Start, so the Image is fetched here too.
        if (myImage == null)
        {
            myImage = this.gameObject.GetComponent<Image>();
        }

        // Gender 0 selects the male sprite; every other value selects the female one.
        if (VentilatorLogic.Instance.parameterLogic.GetGender() == 0)
        {
            if (myImage != null)
            {
                myImage.sprite = MaleSprite;
            }
        }
        else
        {
            if (myImage != null)
            {
                myImage.sprite = FemaleSprite;
            }
        }
    }
}
