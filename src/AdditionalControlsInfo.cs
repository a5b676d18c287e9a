using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script control the display of additional controls text on continuous settings window
/// </summary>
public class AdditionalControlsInfo : MonoBehaviour
{
    /// <summary>
    /// Enumeration ID
    /// </summary>
    public enum AdditionalInfo { AF_TI, AF_TE, AF_IE, AF_TLOW, AF_RATE, AF_VTIBW, AF_PAUSE, AF_MINVOL, NONE};
    private bool b_isVirtual;

    /// <summary>
    /// Used to initialize object properties.
    /// </summary>
    private void Start()
    {
        // Each listener is added and then its event is fired at once, so the hints match the
        // current mode before any real change arrives.
        EventSystemExtension.ModeChange.AddListener(OnModeChange);
        EventSystemExtension.TriggerModeChange();
        EventSystemExtension.VirtualModeChange.AddListener(OnVirtualModeChange);
        EventSystemExtension.TriggerVirtualModeChange();
    }

    /// <summary>
    /// Removing the listeners stops the shared static events from calling back into a destroyed
    /// object.
    /// </summary>
    private void OnDestroy()
    {
        EventSystemExtension.ModeChange.RemoveListener(OnModeChange);
        EventSystemExtension.VirtualModeChange.RemoveListener(OnVirtualModeChange);
    }

    /// <summary>
    /// Update on change of mode
    /// </summary>
    private void OnModeChange()
    {
        string curMode = VentilatorLogic.Instance.activeModeName;
        ResolveModeChange(curMode);
    }

    /// <summary>
    /// Update on change of the virtual mode
    /// </summary>
    private void OnVirtualModeChange()
    {
        string curMode = VentilatorLogic.Instance.virtualModeName;
        ResolveModeChange(curMode);
    }

    /// <summary>
    /// Shows the additional controls info supported by the given mode
    /// </summary>
    /// <param name="curMode">Name of the mode</param>
    private void ResolveModeChange(string curMode)
    {
        // Mode names must match exactly, including case. With duplicate entries only the first
        // match is used. With no match the rows keep their previous visibility.
        ControlsInfoMode requiredMode = list_controlsModes.Find(CIM => CIM.modeName.Equals(curMode));
        if(requiredMode != null)
        {
            foreach(ControlsInfoItem CII in list_controlsInfo)
            {
                // The TI hint shows only under the I2E_PAUSE timing philosophy and the IE hint
                // only without it, so at most one of the two is visible.
                if(CII.infoType.Equals(AdditionalInfo.AF_TI) && !VentilatorLogic.Instance.ConfigTimingPhilosophy.Equals(VentBackend.VentConfigTimingPhilosophy.I2E_PAUSE))
                {
                    // Each text sits two levels below its row, so the grandparent is toggled to
                    // hide the whole row.
                    CII.txt_myText.transform.parent.parent.gameObject.SetActive(false);
                }
                else if (CII.infoType.Equals(AdditionalInfo.AF_IE) && VentilatorLogic.Instance.ConfigTimingPhilosophy.Equals(VentBackend.VentConfigTimingPhilosophy.I2E_PAUSE))
                {
                    CII.txt_myText.transform.parent.parent.gameObject.SetActive(false);
                }
                else
                {
                    // Every other hint is shown only if the matched mode lists its type.
                    CII.txt_myText.transform.parent.parent.gameObject.SetActive(requiredMode.supportedInfoType.Contains(CII.infoType));
                }
            }
        }
        else
        {
            Debug.LogError("Mode not recognized");
        }
    }

    public void IsModeVirtual(bool isVirtual)
    {
        b_isVirtual = isVirtual;
    }

    /// <summary>
    /// Called to display.
    /// </summary>
    /// <param name="display">If set to <c>true</c> display.</param>
    public void Display(bool display)
    {
        if(display)
        {
            ResolveModeChange(b_isVirtual ? VentilatorLogic.Instance.virtualModeName : VentilatorLogic.Instance.activeModeName);
        }
        else
        {
            // Hiding ignores the mode and always turns off every row.
            foreach (ControlsInfoItem CII in list_controlsInfo)
            {
                CII.txt_myText.transform.parent.parent.gameObject.SetActive(false);
            };
        }
    }

    [SerializeField]
    private List<ControlsInfoItem> list_controlsInfo = new List<ControlsInfoItem>();
    [SerializeField]
    private List<ControlsInfoMode> list_controlsModes = new List<ControlsInfoMode>();

    /// <summary>
    /// This class enumarates all required fields supported by specific ventilation mode
    /// </summary>
    [System.Serializable]
    public class ControlsInfoMode
    {
        /// <summary>
        /// Must equal the name the ventilator logic reports for the mode, or that mode logs an
        /// error.
        /// </summary>
        public string modeName = string.Empty;
        public List<AdditionalInfo> supportedInfoType = new List<AdditionalInfo>();
    }
    
    /// <summary>
    /// Additional controls info item
    /// </summary>
    [System.Serializable]
    public class ControlsInfoItem
    {
        public Text txt_myText;
        /// <summary>
        /// An item left at NONE shows only if a mode lists NONE.
        /// </summary>
        public AdditionalInfo infoType = AdditionalInfo.NONE;
    }
}
