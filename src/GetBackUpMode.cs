using UnityEngine;
using UnityEngine.UI;
using System;
using VentBackend;


[Serializable]
public class ModeToBackUpMode{
    public string mode;
    public string backupmode;
}

public class GetBackUpMode : MonoBehaviour
{
    public Text BackUpModeText;
    public Text[] textsToEnableAndDisable;
    ParameterLogic _sceneParamLogic;

    //do we care that we need an array of our modes? we can't serialize 
    public ModeToBackUpMode[] myModesToBackUpModes;

    //if it's virtual mode plus and a bunch of other modes, set this variable to true so it checks the other variables' settings
    public bool forVirtualMode=true;

    /// <summary>
    /// When the model has no backup mode (VOID), the label comes from myModesToBackUpModes, and the
    /// labels stay visible only if the mode is listed there. Otherwise, the model's backup mode
    /// name is shown and the labels are left as they are.
    /// </summary>
    public void SetBackUpMode()
    {
        VentBackend.VentModeID BackUpMode = VentilatorLogic.Instance.parameterLogic.GetBackupModeID();
        if (BackUpMode.Equals(VentBackend.VentModeID.VOID))
        {
            //find my active/virtual mode
            bool bCustomSet = false;
            VentBackend.VentModeID currMode = forVirtualMode ? VentilatorLogic.Instance.parameterLogic.GetVirtualModeID() : VentilatorLogic.Instance.parameterLogic.GetCurrentModeID();
            // Mode names are looked up by enum value, so this table's order must match VentModeID.
            string modeName = VentBackend.UnityID.MODE_NAMES[(int)currMode];
            Debug.Log(modeName);
            //if match to the struct, change text to one of our struct objects' settings - includes turning off our label
            foreach (ModeToBackUpMode data in myModesToBackUpModes)
            {
                // If more than one entry matches, the last one wins.
                if (data.mode == modeName)
                {
                    bCustomSet = true;
                    BackUpModeText.text = data.backupmode;
                }
            }

            //if they can have custom settings, turn on label (so yes, this will disable the custom stuff if restricted)
            foreach (Text toEnableOrDisable in textsToEnableAndDisable)
            {
                toEnableOrDisable.enabled = bCustomSet;
            }
        }
        else
        {
            //else, display the backup mode that the model has
            string modeName = VentBackend.UnityID.MODE_NAMES[(int)BackUpMode];
            BackUpModeText.text = modeName;
        }
    }


    //call this to see if the current/virtual mode has a custom setting
    public bool ModeHasBackUpMode()
    {
        if (_sceneParamLogic == null)
        {
            _sceneParamLogic = VentilatorLogic.Instance.myPM;
        }

        bool bCustomSet = false;
        string modeName = string.Empty;
        if (_sceneParamLogic != null)
        {
            if (forVirtualMode)
            {
                // This compares the mode object's name, not the MODE_NAMES entry used in
                // SetBackUpMode, so the entries must match whichever name is used here.
                modeName = _sceneParamLogic.VirtualVentilationMode.name;
            } else
            {
                modeName = _sceneParamLogic.ActiveVentilationMode.name;
            }

        }

        // With no mode logic found, the string stays empty, so only an entry with an empty mode
        // matches.
        foreach (ModeToBackUpMode data in myModesToBackUpModes)
        {
            if (data.mode == modeName)
            {
                bCustomSet = true;
            }
        }
        return bCustomSet;
    }
}
