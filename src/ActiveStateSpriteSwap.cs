/*
 * Switches a UI button between an inactive and an active look. Activating swaps the Image sprite
 * to SwapSprite, shows bar fills, Max/Min texts and limit markers, recolors the chosen child texts
 * and swaps the OffImages sprites. Deactivating undoes all of this. Start caches components, the
 * inactive sprite, the original text color and the lists of child texts to recolor; the Max/Min
 * texts and labels are kept out of those lists. ActiveStateToggle, ActiveStateSet and OnDisable
 * all go through ChangeSpriteOnState, which applies the stored _actived flag. IdText and
 * ActiveMode are small serializable data holders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Guarantees the Button and Image that Start falls back to with GetComponent are present.
/// </summary>
[RequireComponent(typeof(Button))]
[RequireComponent(typeof(Image))]

public class ActiveStateSpriteSwap : MonoBehaviour
{
    public Button myButton;
    private Image myImage;
    public Text[] MaxMin;
    public TMPro.TextMeshProUGUI[] AltMaxMin;
    public Text txt_label;
    public TMPro.TextMeshProUGUI txt_altLabel;
    /// <summary>
    /// Sprite restored on deactivation, captured from the Image in Start, or in the fallback branch
    /// of ChangeSpriteOnState.
    /// </summary>
    private Sprite inactiveSprite;
    private Sprite OriginalSprite;
    public Sprite SwapSprite;
    [SerializeField] private GameObject go_barFill;
    [SerializeField] private GameObject go_altBarFill;
    public Image Tri;
    public Image DynMaxLim;
    public Image DynMinLim;
    [SerializeField] private Image img_iconEnumerator;
    public Image[] OffImages;
    /// <summary>
    /// Index-parallel to OffImages; filled once in Start with each image's starting sprite.
    /// </summary>
    private Sprite[] offImageOriginalSprites;
    /// <summary>
    /// May be given a single entry, which Start expands into one copy per OffImages slot.
    /// </summary>
    public Sprite[] offImageActivatedSprites;

    public bool bDisableOnClick = false;
    /// <summary>
    /// When true, a child text whose object name contains "Unit" is kept out of the recolor list.
    /// </summary>
    [SerializeField] private bool b_isAlarmLimit = false;
    public bool bToggleTextColor = false;
    public Color togColor;
    private Color textOriginalColor;
    public Text tToChange;
    public TMPro.TextMeshProUGUI alttToChange;
    /// <summary>
    /// Child Text components that get togColor when active and textOriginalColor when inactive;
    /// rebuilt in Start.
    /// </summary>
    private List<Text> list_txtToChange = new List<Text>();
    private List<TMPro.TextMeshProUGUI> list_altTxtToChange = new List<TMPro.TextMeshProUGUI>();
    private ParameterLogic _sceneParamLog;
    private ParamControl myParamControl;
    /// <summary>
    /// The single state flag; every visual change is derived from it in ChangeSpriteOnState.
    /// </summary>
    private bool _actived;
    private bool b_isSettingHeight = false;

    public bool StateActived
    {
        get { return _actived; }
        set { _actived = value; }
    }
    public bool DestroyMe = false;
    public bool bResetOnDisable = false;

    // Use this for initialization
    void Start()
    {
        // Destroy removes only this component and is deferred to the end of the frame, so the rest
        // of Start still runs.
        if (DestroyMe)
            Destroy(this);

        if (myButton == null)
        {
            myButton = gameObject.GetComponent<Button>();
        }

        if (myImage == null)
        {
            myImage = gameObject.GetComponent<Image>();
        }

        if (myParamControl == null)
        {
            myParamControl = gameObject.GetComponent<ParamControl>();
        }

        // Get original text colors
        list_txtToChange = GetComponentsInChildren<Text>().ToList();

        var buttonRef = GetComponent<ButtonRefHolder>();
        if (buttonRef != null)
        {
            // For these two trigger IDs, the first child texts reading "F" and "P" are excluded
            // from recoloring; if none matches, Find returns null and nothing is removed.
            if (buttonRef.unity_ID.Equals("P_trigger") || buttonRef.unity_ID.Equals("Flow_trigger"))
            {
                list_txtToChange.Remove(list_txtToChange.Find(entry => entry.text.Equals("F")));
                list_txtToChange.Remove(list_txtToChange.Find(entry => entry.text.Equals("P")));
            }
        }

        // Find MaxMin label texts in array and remove it from our text change list
        // we dont want the Max Min text to change color
        if (list_txtToChange.Count > 0)
        {
            // Overwrites any Inspector value with the first child Text whose object name contains
            // "Label", or null if there is none.
            txt_label = list_txtToChange.Find(txt => txt.gameObject.name.Contains("Label"));
            foreach (var req_txtToChange in MaxMin)
            {
                if (list_txtToChange.Contains(req_txtToChange))
                {
                    list_txtToChange.Remove(req_txtToChange);
                }
            }

            // we dont want the main label to change color
            if (list_txtToChange.Contains(txt_label))
            {
                list_txtToChange.Remove(txt_label);
            }

            // we dont want the unit label to change color for high/low alarm limits
            var unitLabel = list_txtToChange.Find(txt => txt.gameObject.name.Contains("Unit"));
            // Unity's bool conversion treats a missing or destroyed component as false.
            if (unitLabel && b_isAlarmLimit)
            {
                list_txtToChange.Remove(unitLabel);
            }
        }

        // Get original text colors
        list_altTxtToChange = GetComponentsInChildren<TMPro.TextMeshProUGUI>().ToList();

        if (list_altTxtToChange.Count > 0)
        {
            txt_altLabel = list_altTxtToChange.Find(txt => txt.gameObject.name.Contains("Label"));

            foreach (var req_txtToChange in AltMaxMin)
            {
                if (list_altTxtToChange.Contains(req_txtToChange))
                {
                    list_altTxtToChange.Remove(req_txtToChange);
                }
            }

            // we dont want the main label to change color
            if (list_altTxtToChange.Contains(txt_altLabel))
            {
                list_altTxtToChange.Remove(txt_altLabel);
            }
        }

        // A single original color, taken from the first remaining Text or else the first TMP text,
        // is later used to restore every text in the lists.
        if (list_txtToChange.Count > 0)
        {
            textOriginalColor = list_txtToChange[0].color;
        }
        else if (list_altTxtToChange.Count > 0)
        {
            textOriginalColor = list_altTxtToChange[0].color;
        }

        // Without an assigned swap sprite, the button's pressed sprite is shown while active.
        if (SwapSprite == null)
        {
            SwapSprite = myButton.spriteState.pressedSprite;
        }

        foreach (var txt in MaxMin)
        {
            txt.enabled = false;
        }

        foreach (var txt in AltMaxMin)
        {
            txt.enabled = false;
        }

        // On C6 the Tri marker is left untouched here; ChangeSpriteOnState inverts its visibility
        // on C6, showing it when inactive and hiding it when active.
        if (Tri != null && !ApplicationManager.Instance.isC6)
            Tri.enabled = false;
        if (DynMaxLim != null)
            DynMaxLim.enabled = false;
        if (DynMinLim != null)
            DynMinLim.enabled = false;

        if (inactiveSprite == null)
            inactiveSprite = myImage.sprite;

        // The null check on offImageOriginalSprites means the original sprites are snapshotted
        // only once.
        if (OffImages != null && OffImages.Length > 0 && offImageOriginalSprites == null)
        {
            offImageOriginalSprites = new Sprite[OffImages.Length];
            for (int i = 0; i < offImageOriginalSprites.Length; i++)
            {
                offImageOriginalSprites[i] = OffImages[i].sprite;
            }

            // Example: with 3 OffImages and 1 activated sprite, the array becomes 3 copies of that
            // sprite, so index i lines up with OffImages[i].
            if (offImageActivatedSprites != null && offImageActivatedSprites.Length == 1)
            {
                var tempSprite = offImageActivatedSprites[0];
                offImageActivatedSprites = new Sprite[offImageOriginalSprites.Length];
                for (int i = 0; i < offImageActivatedSprites.Length; i++)
                {
                    offImageActivatedSprites[i] = tempSprite;
                }
            }
        }

        // When no alt bar fill is assigned, only direct children are searched; the first one named
        // starting with "Alt bar" is taken and hidden.
        if (!go_altBarFill)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).name.StartsWith("Alt bar"))
                {
                    go_altBarFill = transform.GetChild(i).gameObject;
                    go_altBarFill.SetActive(false);
                    break;
                }
            }
        }

    }
    /// <summary>
    /// Normal way of toggling the state
    /// </summary>
    public void ActiveStateToggle()
    {
        // Does nothing when a ParamControl component is present; ActiveStateSet still changes the
        // state in that case.
        if (myParamControl == null)
        {
            _actived = !_actived;
            ChangeSpriteOnState();
        }
    }

    /// <summary>
    /// Set the state explicitly
    /// </summary>
    public void ActiveStateSet(bool newState)
    {
        _actived = newState;
        ChangeSpriteOnState();
    }

    /// <summary>
    /// get the current state
    /// </summary>
    public bool GetActiveState()
    {
        return _actived;
    }

    /// <summary>
    /// Applies _actived to every visual. The active branch shows the swapped sprite, limits and
    /// highlight colors, and the inactive branch restores the cached originals.
    /// </summary>
    private void ChangeSpriteOnState()
    {
        if (_actived)
        {
            // Normal path after Start. The bar fills are only turned on here, alongside the sprite
            // swap.
            if (myImage != null && SwapSprite != null)
            {
                myImage.sprite = SwapSprite;
                if (go_barFill)
                    go_barFill.SetActive(true);

                if (go_altBarFill)
                    go_altBarFill.SetActive(true);
            }
            else if (SwapSprite != null)
            {
                myButton = gameObject.GetComponent<Button>();
                myImage = gameObject.GetComponent<Image>();
                myParamControl = gameObject.GetComponent<ParamControl>();

                inactiveSprite = myImage.sprite;
                myImage.sprite = SwapSprite;
            }

            foreach (var txt in MaxMin)
            {
                txt.enabled = true;
            }

            foreach (var txt in AltMaxMin)
            {
                txt.enabled = true;
            }

            if (Tri != null)
            {
                if (!ApplicationManager.Instance.isC6)
                    Tri.enabled = true;
                else
                    Tri.enabled = false;
            }

            if (DynMaxLim != null)
                DynMaxLim.enabled = true;
            if (DynMinLim != null)
                DynMinLim.enabled = true;

            // With bDisableOnClick, the button stays non-interactable while active and is
            // re-enabled on deactivation.
            if (bDisableOnClick)
            {
                myButton.interactable = false;
            }

            // The legacy Text list takes precedence, and the TMP list is recolored only when it is
            // empty. This matches how textOriginalColor was chosen in Start.
            if (list_txtToChange.Count > 0)
            {
                foreach (var tI in list_txtToChange)
                {
                    // change text color of all available text objects on highlight
                    tI.color = togColor;
                }
            }
            else if (list_altTxtToChange.Count > 0)
            {
                foreach (var tI in list_altTxtToChange)
                {
                    // change text color of all available text objects on highlight
                    tI.color = togColor;
                }
            }

            if (img_iconEnumerator)
                img_iconEnumerator.color = togColor;

            // offImageOriginalSprites is only non-null after Start has snapshotted it, so sprites
            // are not swapped before then.
            if (OffImages != null && offImageOriginalSprites != null && offImageActivatedSprites != null)
            {
                for (int i = 0; i < OffImages.Length; i++)
                {
                    OffImages[i].sprite = offImageActivatedSprites[i];
                }
            }
        }
        else
        {
            if (go_barFill)
                go_barFill.SetActive(false);

            if (go_altBarFill)
                go_altBarFill.SetActive(false);

            // Restores the sprite captured as inactive in Start or in the fallback branch.
            myImage.sprite = inactiveSprite;

            foreach (Text txt in MaxMin)
            {
                txt.enabled = false;
            }

            foreach (var txt in AltMaxMin)
            {
                txt.enabled = false;
            }

            if (bDisableOnClick)
            {
                myButton.interactable = true;
            }

            if (Tri != null)
            {
                if (ApplicationManager.Instance.isC6)
                    Tri.enabled = true;
                else
                    Tri.enabled = false;
            }

            if (DynMaxLim != null)
                DynMaxLim.enabled = false;
            if (DynMinLim != null)
                DynMinLim.enabled = false;

            if (list_txtToChange.Count > 0)
            {
                foreach (var tI in list_txtToChange)
                {
                    // restore text color of all available text objects
                    tI.color = textOriginalColor;
                }
            }
            else if (list_altTxtToChange.Count > 0)
            {
                foreach (var tI in list_altTxtToChange)
                {
                    // restore text color of all available text objects
                    tI.color = textOriginalColor;
                }
            }

            if (img_iconEnumerator)
                img_iconEnumerator.color = textOriginalColor;

            if (OffImages != null && offImageOriginalSprites != null && offImageActivatedSprites != null)
            {
                for (int i = 0; i < OffImages.Length; i++)
                {
                    OffImages[i].sprite = offImageOriginalSprites[i];
                }
            }
        }
    }

    /// <summary>
    /// With bResetOnDisable, an active button is returned to the inactive look when disabled, so it
    /// reappears inactive when re-enabled.
    /// </summary>
    private void OnDisable()
    {
        if (_actived && bResetOnDisable)
        {
            ActiveStateSet(false);
        }
    }
}

/// <summary>
/// Serializable pairing of a string id with a legacy Text and a TMP text.
/// </summary>
[Serializable]
public class IdText
{
    public string id;
    public Text T;
    public TMPro.TextMeshProUGUI altT;
}

/// <summary>
/// Serializable pairing of a mode name with an active flag that defaults to true.
/// </summary>
[Serializable]
public class ActiveMode
{
    public string mode;
    public bool active = true;
}
