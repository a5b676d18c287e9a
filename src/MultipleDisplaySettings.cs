/*
 * Sends each configured camera-and-canvas pair to its own extra monitor. At start, the pair at
 * list index i is bound to display i + 1, which leaves display 0 to the main view, and that
 * display is activated only if the system reports it. Each frame, two debug texts show the
 * reported display count and the first pair's camera target.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class AdditionalDisplayElements
{
    public Camera displayCamera;
    public Canvas displayCanvas;

    /// <summary>
    /// Both targets are set together so the canvas appears on the same display the camera renders
    /// to.
    /// </summary>
    public void SwitchToDisplay(int displayIndex)
    {
        displayCamera.targetDisplay = displayIndex;
        displayCanvas.targetDisplay = displayIndex;
    }
}

public class AdditionalDisplays : MonoBehaviour
{
    [SerializeField]
    private Text debug;

    [SerializeField]
    private Text debug1;

    [SerializeField]
    private List<AdditionalDisplayElements> list_additionalDisplays = new List<AdditionalDisplayElements>();

    // Use this for initialization
    void Start()
    {
        if (list_additionalDisplays.Count > 0)
        {
            for (int i = 0; i < list_additionalDisplays.Count; i++)
            {
                // With 2 displays and 3 pairs, only pair 0 is bound (to display 1); pairs 1 and 2
                // keep their scene targets.
                if (Display.displays.Length > i + 1)
                {
                    Display.displays[i + 1].Activate();
                    list_additionalDisplays[i].SwitchToDisplay(i + 1);

                    list_additionalDisplays[i].displayCamera.clearFlags = CameraClearFlags.SolidColor;
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        debug.text = Display.displays.Length.ToString();
        debug1.text = list_additionalDisplays[0].displayCamera.targetDisplay.ToString();
    }
}
