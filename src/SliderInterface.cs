/*
 * Keeps the first value passed to Initialize after a Reset; later Initialize calls are ignored
 * until Reset clears the flag and zeroes the value. Start and OnValueChange have empty bodies.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderInterface : MonoBehaviour {

    #region PRIVATE VARs
    [SerializeField]
    private HotButtonControl myHotBtnControl;
    private float currentValue;
    private bool hasInitialized;
    #endregion

    public void Start() {
    }

    //When Slider is hold into destination
    public void Initialize(float val) {
        if (!hasInitialized) {
            hasInitialized = true;
            currentValue = val;
        }
    }
    
    public void Reset() {
        if (hasInitialized) {
            hasInitialized = false;
            currentValue = 0f;
        }
    }

    //Slider updates dynamicaly
    public void OnValueChange(float val) {
    }
}
