using UnityEngine;

/// <summary>
/// Container for standard camera positions
/// </summary>
[System.Serializable]
public class CameraPosition
{
	public string positionName;
	/// <summary>
	/// Transform that marks the view for this named camera position.
	/// </summary>
	public Transform frameQuad;
    
}
