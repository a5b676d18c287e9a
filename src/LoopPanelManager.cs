/*
 * Picks which single right-hand panel object to show beside a loop display, based on the two
 * curves the loop plots. Start finds the LoopsDisplay on the same GameObject and, if there is one,
 * analyzes it once; the method can also be called later with any display.
 */
using UnityEngine;

public class LoopPanelManager : MonoBehaviour {

    LoopsDisplay MyLoopsDisplay;

    public GameObject[] RightPanelObjects;


    void Start()
    {
        this.MyLoopsDisplay = gameObject.GetComponent<LoopsDisplay>();

        if (this.MyLoopsDisplay != null)
        {
            this.AnalyzeLoopDisplayToActivateRightPanel(MyLoopsDisplay);

        }
  
    }



    public void AnalyzeLoopDisplayToActivateRightPanel(LoopsDisplay MLD)
    {

        //Distinguish loop type

        string currentLoopType = MLD.MyVerticalCurveBuffer.DisplayName + MLD.MyHorizontalCurveBuffer.DisplayName;

        // Each known pair hides every right panel object and then shows the one at a fixed index,
        // 0 to 6 in case order. RightPanelObjects must be ordered to match and be long enough for
        // the index used.
        switch (currentLoopType)
        {

            case "VolumePaw":

                foreach(GameObject g in this.RightPanelObjects)
                {
                    g.SetActive(false);

                }

                this.RightPanelObjects[0].SetActive(true);

                break;

            case "FlowPaw":


                foreach (GameObject g in this.RightPanelObjects)
                {
                    g.SetActive(false);

                }

                this.RightPanelObjects[1].SetActive(true);

                break;

            case "FlowVolume":


                foreach (GameObject g in this.RightPanelObjects)
                {
                    g.SetActive(false);

                }

                this.RightPanelObjects[2].SetActive(true);

                break;

            case "PCO2Volume":


                foreach (GameObject g in this.RightPanelObjects)
                {
                    g.SetActive(false);

                }

                this.RightPanelObjects[3].SetActive(true);


                break;

            case "FCO2Volume":


                foreach (GameObject g in this.RightPanelObjects)
                {
                    g.SetActive(false);

                }

                this.RightPanelObjects[4].SetActive(true);


                break;

            case "VolumePes":


                foreach (GameObject g in this.RightPanelObjects)
                {
                    g.SetActive(false);

                }

                this.RightPanelObjects[5].SetActive(true);

                break;

            case "VolumePtranspulm":

                foreach (GameObject g in this.RightPanelObjects)
                {
                    g.SetActive(false);

                }

                this.RightPanelObjects[6].SetActive(true);

                break;

            // An unrecognised pair leaves every panel hidden and logs the key.
            default:
                Debug.Log("Invalid value for curves! " + currentLoopType);
                foreach (GameObject g in this.RightPanelObjects)
                {
                    g.SetActive(false);

                } 
                break;
        }
       
    }

}
