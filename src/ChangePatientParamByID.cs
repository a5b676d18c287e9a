/*
 * Steps a patient parameter up or down once through the mode manager, wrapping each step in a
 * start-edit and end-edit pair on the same button and control.
 */
using UnityEngine;

public class ChangePatientParamByID : MonoBehaviour {

    public ButtonRefHolder myBRH;
    public ParamControl myPM;
    /// <summary>
    /// increase this to increase the corresponding parameter
    /// </summary>
    public void IncreaseByID()
    {
        // Does nothing unless both the button holder and the control are assigned.
        if (myBRH != null && myPM != null)
        {
            // The edit is opened, changed by one step and closed at once, with the button's
            // virtual flag passed to both ends.
            VentilatorLogic.Instance.SingletonsModeManager.StartEdit(myBRH, myPM, myBRH.bIsVirtual);
            VentilatorLogic.Instance.SingletonsModeManager.Increase(myBRH, myPM);
            VentilatorLogic.Instance.SingletonsModeManager.EndEdit(myBRH, myPM, myBRH.bIsVirtual, true);
        }
    }
    /// <summary>
    /// decrease this to deccrease the corresponding parameter
    /// </summary>
    public void DecreaseByID()
    {
        if (myBRH != null && myPM != null)
        {
            VentilatorLogic.Instance.SingletonsModeManager.StartEdit(myBRH, myPM, myBRH.bIsVirtual);
            VentilatorLogic.Instance.SingletonsModeManager.Decrease(myBRH, myPM);
            VentilatorLogic.Instance.SingletonsModeManager.EndEdit(myBRH, myPM, myBRH.bIsVirtual, true);
        }
    }
}
