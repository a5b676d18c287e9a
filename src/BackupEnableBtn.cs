/*
 * Keeps a button's interactability and raycast hits in step with whether the active mode, or the
 * virtual mode when b_isVirtual is set, has backup enabled. Start finds the ModeManager,
 * subscribes to the matching mode-change event and applies the state once. OnDestroy removes that
 * same listener. Each handler also tells the ModeManager to enable or disable backup, passing
 * b_isVirtual.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Enable/disable the button when the selected mode is backup enabled/disabled
/// </summary>
public class BackupEnableBtn : MonoBehaviour
{
    /// <summary>
    /// When true, the button works only while backup is enabled for the mode; when false, it works
    /// only while backup is disabled.
    /// </summary>
    [SerializeField]
    private bool b_isDisableBtn = false;
    /// <summary>
    /// Chooses which event and mode name are followed; OnDestroy uses the same flag to pick the
    /// listener it removes.
    /// </summary>
    [SerializeField]
    private bool b_isVirtual = false;

    private Button btn_myButton;
    private Image img_myImage;

    private ModeManager ref_modeManager;

    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start()
    {
        if (!btn_myButton)
        {
            btn_myButton = GetComponent<Button>();
        }
        if (!img_myImage)
        {
            img_myImage = GetComponent<Image>();
        }

        // On C6 the ModeManager is searched for in the scene; otherwise the application's main one
        // is used.
        if (ApplicationManager.Instance.isC6)
        {
            ref_modeManager = FindObjectOfType<ModeManager>();
        }
        else
        {
            ref_modeManager = ApplicationManager.Instance.mainModeManager;
        }

        if (!b_isVirtual)
        {
            EventSystemExtension.ModeChange.AddListener(OnModeChange);
            // Called directly once so the button matches the current mode before any change event
            // arrives.
            OnModeChange();
        }
        else
        {
            EventSystemExtension.VirtualModeChange.AddListener(OnVirtualModeChange);
            OnVirtualModeChange();
        }
    }

    /// <summary>
    /// Stop following mode changes when this object is destroyed
    /// </summary>
    void OnDestroy()
    {
        if (!b_isVirtual)
        {
            EventSystemExtension.ModeChange.RemoveListener(OnModeChange);
        }
        else
        {
            EventSystemExtension.VirtualModeChange.RemoveListener(OnVirtualModeChange);
        }
    }

    /// <summary>
    /// Update if mode change
    /// </summary>
    private void OnModeChange()
    {
        string curMode = VentilatorLogic.Instance.activeModeName;
        bool result = ref_modeManager.IsBackupEnabledForMode(curMode);

        if (result)
        {
            ref_modeManager.EnableBackupForMode(b_isVirtual);
        }
        else
        {
            ref_modeManager.DisableBackupForMode(b_isVirtual);
        }

        // Example: backup enabled (result true) with b_isDisableBtn false makes the button
        // non-interactable and stops its image catching raycasts.
        if (b_isDisableBtn)
        {
            btn_myButton.interactable = result;
            img_myImage.raycastTarget = result;
        }
        else
        {
            img_myImage.raycastTarget = !result;
            btn_myButton.interactable = !result;
        }
    }

    /// <summary>
    /// Update if virtual mode change
    /// </summary>
    private void OnVirtualModeChange()
    {
        // Same steps as OnModeChange, but it reads the virtual mode name.
        string curMode = VentilatorLogic.Instance.virtualModeName;
        bool result = ref_modeManager.IsBackupEnabledForMode(curMode);
        if (result)
        {
            ref_modeManager.EnableBackupForMode(b_isVirtual);
        }
        else
        {
            ref_modeManager.DisableBackupForMode(b_isVirtual);
        }
        if (b_isDisableBtn)
        {
            img_myImage.raycastTarget = result;
            btn_myButton.interactable = result;
        }
        else
        {
            img_myImage.raycastTarget = !result;
            btn_myButton.interactable = !result;
        }
    }
}
