/*
 * Drives the quick-edit panel for whichever parameter control is the global hot control. It shows
 * or hides its child objects as that control appears or clears, and copies the edit value, the
 * limits and the slider range from the mode manager into texts and a slider. It also steps the
 * value up or down so that it follows the slider. Dragging sets sliderActivated; on release, the
 * slider value becomes targetValue and one stepping flag is set, which UpdateView serves once per
 * frame until the value reaches the target or stops moving. OnGUI also steps whenever the slider
 * and the edit value differ, and it publishes the shown text. The global end-edit event, the loss
 * of the hot or active control, and hiding the panel each clear all three flags.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Valve.Newtonsoft.Json;
using Valve.Newtonsoft.Json.Linq;
using TMPro;

public class HotButtonControl : MonoBehaviour {
#region Fields

    /// <summary>
    /// Fetched in Start, and fetched again by every Update that finds it null; while it is null,
    /// Update does nothing else.
    /// </summary>
    DummyParamSingletonsModeManager manager;
			
    public GameObject[] hotButtonControls;
    
    public Image myImage;

    public GameObject HotButtonBlockPanel;

    public RectTransform HotButtonFacade;

    public Text CurrentValueText;
    public Text MaxValueText;
    public Text MinValueText;
    public Slider myHotSlider;
    public SliderInterface mySliderInterface;

    private bool b_hasStarted = false;

    private float f_curSliderValue = 0f;

    /// <summary>
    /// Starts true, so the first Update without a hot control runs the hide branch once; after that
    /// it flips only when the hot control appears or disappears, so the objects are not toggled
    /// every frame.
    /// </summary>
    bool active = true;

    /// <summary>
    /// While any of these three flags is true, UpdateView leaves the slider value alone, so a drag
    /// in progress or a pending target is not overwritten by the current edit value.
    /// </summary>
    bool sliderActivated = false;
    bool decreaseUntilTarget=false;
    bool increastUntilTarget=false;
    /// <summary>
    /// Slider value captured on release; the stepping methods stop once the edit value reaches it.
    /// </summary>
    public float targetValue=0;
#endregion


#region MonoBehaviour Methods
    void Start()
    {
        if (myImage == null)
        {
            myImage = this.gameObject.GetComponent<Image>();
        }

        manager = VentilatorLogic.Instance.SingletonsModeManager;
        // Registered here and removed in OnDestroy, so a destroyed panel no longer receives the
        // end-of-edit event.
        EventSystemExtension.EndedEditingHotControl.AddListener(OnEndEdit);
    }

    void OnEndEdit()
    {
        increastUntilTarget=false;
        sliderActivated=false;
        decreaseUntilTarget=false;
    }

    void OnDestroy()
    {
        EventSystemExtension.EndedEditingHotControl.RemoveListener(OnEndEdit);
    }

    /// <summary>
    /// Promotes the hot control to the clicked control only when it exists and has a myBRef;
    /// otherwise the clicked control is left as it was. Update also calls this when Return is
    /// pressed while the panel is shown.
    /// </summary>
    public void ConfirmHotButton()
    {
            if (GlobalVariables.hotParamControl != null)
            {
                if (GlobalVariables.hotParamControl.myBRef != null)
                {
                    GlobalVariables.clickedParamControl = GlobalVariables.hotParamControl;
                }
            }
    }

    /// <summary>
    /// Clears the clicked control whatever the hot control is.
    /// </summary>
    public void CancelHotButton()
    {
        GlobalVariables.clickedParamControl = null;
    }

    void Update()
    {
        if (manager != null)
        {
            // The show branch needs both the hot control and the object array; a null array skips
            // both branches, so the active flag keeps its value.
            if (GlobalVariables.hotParamControl != null && hotButtonControls != null)
            {
                if (!active)
                {
                    foreach (GameObject b in hotButtonControls)
                    {
                        b.SetActive(true);
                    }

                    if (myImage != null)
                    {
                        myImage.enabled = true;
                    }

                    active = true;
                    b_hasStarted = false;
                }
            }
            else
            {
                if (hotButtonControls != null && active)
                {
                    foreach (GameObject b in hotButtonControls)
                    {
                        b.SetActive(false);
                    }

                    if (myImage != null)
                    {
                        myImage.enabled = false;
                    }

                    active = false;
                }
            }

            if (active)
            {
                if (Input.GetKeyDown(KeyCode.Return))
                {
                    ConfirmHotButton();
                }

                UpdateView();

                //Blocker
                if (HotButtonBlockPanel != null)
                {
                    // The block panel opens only on the frame the hot parameter is dirty while the
                    // panel is still hidden, so the facade is placed once per opening rather than
                    // every frame.
                    if (GlobalVariables.HotParamIsDirty && !HotButtonBlockPanel.activeSelf)
                    {
                        HotButtonBlockPanel.SetActive(true);
#region ShadowFix
                        if (HotButtonFacade != null)
                        {
                            HotButtonFacade.sizeDelta = new Vector2(0, 0);
                            HotButtonFacade.anchoredPosition = new Vector2(0, 0);
                            // Parenting with worldPositionStays false applies the zero size and
                            // position relative to the hot control, so the facade takes that
                            // control's placement.
                            HotButtonFacade.transform.SetParent(GlobalVariables.hotParamControl.transform, false);

                            HotButtonFacade.transform.localScale = Vector3.one;
                            HotButtonFacade.sizeDelta = new Vector2(0, 0);
                            HotButtonFacade.anchoredPosition = new Vector2(0, 0);
                            // Reparenting with worldPositionStays true keeps the position just
                            // taken from the hot control while the facade becomes a child of the
                            // block panel.
                            HotButtonFacade.transform.SetParent(HotButtonBlockPanel.transform, true);
                        }
#endregion
                    }
                }
            }    

            // While hidden, every frame cancels any drag or pending stepping and closes the block
            // panel.
            if (!active)
            {
                increastUntilTarget=false;
                decreaseUntilTarget=false;
                sliderActivated=false;
                if (HotButtonBlockPanel != null)
                {
                        HotButtonBlockPanel.SetActive(false);                    
                }
            }
        }
        else
        {
            manager = VentilatorLogic.Instance.SingletonsModeManager;
        }

    }
#endregion
#region Methods

    /// <summary>
    /// True while the slider is held or either stepping flag is still set, that is, until the
    /// edited value has settled.
    /// </summary>
    public bool SliderFinalizing(){
        bool returnvalue=false;
        if(sliderActivated ||decreaseUntilTarget || increastUntilTarget){
            returnvalue=true;
        }
        return returnvalue;
    }

    public void SliderActivated()
    {
        if (myHotSlider != null)
        {
            sliderActivated = true;
        }
    }

    /// <summary>
    /// Turns a released drag into a target. With the edit value at 10 and the slider released at
    /// 14, targetValue becomes 14 and only increastUntilTarget is set; released at exactly 10,
    /// neither flag is set. The drag flag is cleared even when no slider is assigned.
    /// </summary>
    public void SliderDeActivated()
    {
        if (myHotSlider != null)
        {
            if(sliderActivated){
                targetValue=myHotSlider.value;                    
                float f = manager.GetEditValueFloat(GlobalVariables.activeControl.unity_ID, GlobalVariables.activeControl.bIsVirtual);
                if(f<targetValue)
                    increastUntilTarget=true;
                else if(f>targetValue)
                    decreaseUntilTarget=true;
            }
        }
        sliderActivated = false;
    }
    /// <summary>
    /// Takes one Increase step through the manager. When stepping toward a target, it ends once the
    /// value is at or above targetValue, or when the step left the value unchanged. For example,
    /// with the value stuck at 12 and a target of 14, Approximately(12, 12) clears the flag, so
    /// stepping cannot run forever.
    /// </summary>
    public void IncreaseActiveParam()
    {
        if (manager != null)
        {
            if (GlobalVariables.activeControl != null && GlobalVariables.hotParamControl != null)
            {
                float last = manager.GetEditValueFloat(GlobalVariables.activeControl.unity_ID,GlobalVariables.activeControl.bIsVirtual);
                    manager.Increase(GlobalVariables.activeControl, GlobalVariables.hotParamControl);
                if(increastUntilTarget){
                    float current = manager.GetEditValueFloat(GlobalVariables.activeControl.unity_ID,GlobalVariables.activeControl.bIsVirtual);
                    if(current>=targetValue || Mathf.Approximately(last,current))
                        increastUntilTarget=false;

                }

            }
            else
            {
                // Without an active or hot control there is nothing to step, so the increase
                // target and the drag are dropped.
                increastUntilTarget=false;
                sliderActivated=false;
            }
        }
    }

    /// <summary>
    /// Mirror of IncreaseActiveParam: one Decrease step, ending decreaseUntilTarget when the value
    /// is at or below targetValue or did not change.
    /// </summary>
    public void DecreaseActiveParam()
    {
        if (manager != null)
        {
            if (GlobalVariables.activeControl != null && GlobalVariables.hotParamControl != null)
            {
                float last = manager.GetEditValueFloat(GlobalVariables.activeControl.unity_ID,GlobalVariables.activeControl.bIsVirtual);


                    manager.Decrease(GlobalVariables.activeControl, GlobalVariables.hotParamControl);
                 if(decreaseUntilTarget){
                    float current = manager.GetEditValueFloat(GlobalVariables.activeControl.unity_ID,GlobalVariables.activeControl.bIsVirtual);
                    if(current<=targetValue || Mathf.Approximately(last,current))
                        decreaseUntilTarget=false;

                }
            }
            else
            {
                if (GlobalVariables.activeControl == null || GlobalVariables.hotParamControl == null)
                {
                    decreaseUntilTarget=false;
                    sliderActivated=false;
                }
            }
        }
    }
#endregion
#region UI

    /// <summary>
    /// Unity can call OnGUI several times per frame, and each call takes at most one step toward
    /// the slider value. A drag can therefore move the edit value by several steps per frame. For
    /// "Flow_pattern" no step is taken here, and the raw slider number is shown instead of the
    /// manager's formatted value. Either way, the shown text is broadcast through
    /// TriggerParamLiveRefresh.
    /// </summary>
    void OnGUI()
    {
        if (GlobalVariables.activeControl != null && GlobalVariables.hotParamControl != null)
        {
            if (CurrentValueText != null)
            {
                float f_editvalue = manager.GetEditValueFloat(GlobalVariables.activeControl.unity_ID,GlobalVariables.activeControl.bIsVirtual);

                if(!GlobalVariables.activeControl.unity_ID.Equals("Flow_pattern")){
                    if (myHotSlider.value > f_editvalue){
                        IncreaseActiveParam();
                    }
                    else if (myHotSlider.value < f_editvalue){
                        DecreaseActiveParam();
                    }
                    
                    CurrentValueText.text = manager.ReturnNewValue(GlobalVariables.activeControl.unity_ID,GlobalVariables.activeControl.bIsVirtual);
                }
                else {
                    CurrentValueText.text = myHotSlider.value.ToString();
                }

                EventSystemExtension.TriggerParamLiveRefresh(CurrentValueText.text);
            }
        }
    }

    /// <summary>
    /// Runs every frame while the panel is shown. When there is no drag but a stepping flag is set,
    /// it takes one step toward targetValue; during a drag, stepping is left to OnGUI. The limit
    /// texts and the slider range are refreshed every time, but the slider value is reset to the
    /// edit value only when nothing is in progress.
    /// </summary>
    void UpdateView()
    {
        if (GlobalVariables.activeControl != null && GlobalVariables.hotParamControl != null)
        {

                if (CurrentValueText != null)
                {
                    if(sliderActivated || increastUntilTarget || decreaseUntilTarget){

                    if(!sliderActivated && increastUntilTarget){
                        IncreaseActiveParam();
                    }
                    else if(!sliderActivated && decreaseUntilTarget){
                        DecreaseActiveParam();
                    }
                }
                }
                    


                if (MaxValueText != null)
                {
                    MaxValueText.text = manager.ReturnNewDynamicMaxValue(GlobalVariables.activeControl.unity_ID,GlobalVariables.activeControl.bIsVirtual);

                }

                if (MinValueText != null)
                {

                    MinValueText.text = manager.ReturnNewDynamicMinValue(GlobalVariables.activeControl.unity_ID,GlobalVariables.activeControl.bIsVirtual);

                }

                if (myHotSlider != null)
                {
                    if(!sliderActivated && !increastUntilTarget && !decreaseUntilTarget){

                    myHotSlider.maxValue = manager.GetMaxValueFloatForSlider(GlobalVariables.activeControl.unity_ID,GlobalVariables.activeControl.bIsVirtual);
                    myHotSlider.minValue = manager.GetMinValueFloatForSlider(GlobalVariables.activeControl.unity_ID,GlobalVariables.activeControl.bIsVirtual);

                    float f_curEditValue = manager.GetEditValueFloat(GlobalVariables.activeControl.unity_ID,GlobalVariables.activeControl.bIsVirtual);
                    
                    myHotSlider.value = f_curEditValue;
                }
                else{
                    myHotSlider.maxValue = manager.GetMaxValueFloatForSlider(GlobalVariables.activeControl.unity_ID,GlobalVariables.activeControl.bIsVirtual);
                    myHotSlider.minValue = manager.GetMinValueFloatForSlider(GlobalVariables.activeControl.unity_ID,GlobalVariables.activeControl.bIsVirtual);
                }
            }
        }
        else{
            // Losing either control drops every pending edit.
            if (GlobalVariables.activeControl == null || GlobalVariables.hotParamControl == null)
            {
                    increastUntilTarget=false;
                    decreaseUntilTarget=false;
                    sliderActivated=false;
            }
            
        }
    }
#endregion
}
