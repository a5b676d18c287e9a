/*
 * Shows or hides a menu by setting its CanvasGroup alpha in response to the static Standby and
 * StartRunMode events. A side menu and a regular menu react in opposite ways. Entering standby
 * shows only the regular menu, and starting a run hides both. While the ventilator is in Standby,
 * Check shows the side menu and hides the regular one, and Cancel does the reverse. Only alpha
 * changes; other CanvasGroup settings are left as they are.
 */
using UnityEngine;
using UnityEngine.Events;

public class StandbyMenu : MonoBehaviour {
    [SerializeField]
    bool b_isSideMenu;
    [SerializeField]
    CanvasGroup cgr_myCanvasGroup;
    // Use this for initialization
    void Start () {
        // Listeners are removed in OnDestroy, so a destroyed instance does not stay registered on
        // these static events.
        EventSystemExtension.Standby.AddListener(OnStandby);
        EventSystemExtension.StartRunMode.AddListener(OnRun);
    }
    void OnDestroy () {
        EventSystemExtension.Standby.RemoveListener(OnStandby);
        EventSystemExtension.StartRunMode.RemoveListener(OnRun);
    }
    public void OnStandby() {
        if (!b_isSideMenu) {
            cgr_myCanvasGroup.alpha = 1f;
        }
    }
    public void OnRun() {
        cgr_myCanvasGroup.alpha = 0f;
    }
    public void Check() {
        if (b_isSideMenu) {
            if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Standby)) {
                cgr_myCanvasGroup.alpha = 1f;
            }
        } else {
            if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Standby)) {
                cgr_myCanvasGroup.alpha = 0f;
            }
        }
    }
    public void Cancel() {
        if (b_isSideMenu) {
            if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Standby)) {
                cgr_myCanvasGroup.alpha = 0f;
            }
        } else {
            if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Standby)) {
                cgr_myCanvasGroup.alpha = 1f;
            }
        }
    }
}
