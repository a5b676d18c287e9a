/*
 * Turns a button into an on/off switch for the loop display's stored reference loop, showing a
 * date and time stamp while it is on. Start takes the initial state from whether the parent
 * LoopsDisplay already holds a stored buffer. Each click clears the CurveManager's stored buffers
 * and flips the state.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoopSaveButton : MonoBehaviour {

    private Button btn_saveLoop;
    private Image img_buttonImage;
    private LoopsDisplay ref_loopDisplay;
    [SerializeField]
    private GameObject go_dateObject;
    [SerializeField]
    private GameObject go_timeObject;
    [SerializeField]
    private Sprite spr_normal;
    [SerializeField]
    private Sprite spr_pressed;
    [SerializeField]
    private Sprite spr_normalSelected;
    [SerializeField]
    private Sprite spr_pressedSelected;

    // Use this for initialization
    void Start () {
        this.ref_loopDisplay = this.gameObject.transform.parent.GetComponent<LoopsDisplay>();
        this.btn_saveLoop = GetComponent<Button>();
        this.img_buttonImage = GetComponent<Image>();
        this.Toggle(this.ref_loopDisplay.HasStoredBuffer());
	}

    public void OnClick(bool toggle)
    {
        CurveManager curveManager = FindObjectOfType<CurveManager>();
        curveManager.ref_storedHorBuffer = null;
        curveManager.ref_storedVERBuffer = null;
        this.Toggle(toggle);
    }

    private void Toggle(bool toggle)
    {
        this.go_dateObject.SetActive(toggle);
        this.go_timeObject.SetActive(toggle);
        if (toggle)
        {
            // With no stored buffer yet, the stamp currently shown is handed to the display;
            // otherwise the saved stamp is shown, with the date at index 0 and the time at index
            // 1.
            if (!this.ref_loopDisplay.HasStoredBuffer())
            {
                this.ref_loopDisplay.SetDateAndTime(this.go_dateObject.GetComponent<Text>().text, this.go_timeObject.GetComponent<Text>().text);
            }
            else
            {
                string[] dateAndTime = this.ref_loopDisplay.GetDateAndTime();
                this.go_dateObject.GetComponent<DisplayCurrentDate>().SetText(dateAndTime[0]);
                this.go_timeObject.GetComponent<DisplayCurrentDate>().SetText(dateAndTime[1]);
            }
        }
        this.ref_loopDisplay.OnEnableReferenceLoop(toggle);
        btn_saveLoop.onClick.RemoveAllListeners();
        // The listener is rebuilt each time so the next click passes the opposite state; removing
        // the old listeners first stops earlier handlers from also firing.
        btn_saveLoop.onClick.AddListener(delegate { OnClick(!toggle); });
        this.img_buttonImage.sprite = (toggle) ? spr_pressed : spr_normal;
        SpriteState spriteState = new SpriteState();
        // Hover and press sprites are the opposite of the resting one, previewing the state a
        // click would give; the disabled sprite is kept.
        spriteState.highlightedSprite = (toggle) ? spr_pressedSelected : spr_normalSelected;
        spriteState.pressedSprite = (toggle) ? spr_normal : spr_pressed;
        spriteState.disabledSprite = btn_saveLoop.spriteState.disabledSprite;
        this.btn_saveLoop.spriteState = spriteState;
    }
}
