/*
 * Whenever the monitor logic reports an ASV status change, shows the ASV target minute volume
 * string in this object's Text and then asks layouts to refresh. The callback is registered in
 * Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;  

//text from the unified backend
public class GetASVValueForText : MonoBehaviour
{
    Text textForOutPut;
    // Use this for initialization
    void Start()
    {
        textForOutPut = this.gameObject.GetComponent<Text>();

        VentilatorLogic.Instance.monitorLogic.registerASVStatusCallback(ChangeASVText);
    }

    void OnDestroy()
    {
       VentilatorLogic.Instance.monitorLogic.removeASVStatusCallback(ChangeASVText);
    }

    void ChangeASVText(IASVStatus sender, ASVStatusEvents events){
        if(textForOutPut != null){
            textForOutPut.text = sender.getTargetMinuteVolumeString();
            EventSystemExtension.TriggerRefreshLayoutElements();
        }
    }
}
