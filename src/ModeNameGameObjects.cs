using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inspector entry: the objects shown while the named mode is the preview mode.
/// </summary>
[System.Serializable]
public class ModeNameGameObjects
{
    public string Mode_Name;
    public List<GameObject> ModePairedGameObjects;
}
