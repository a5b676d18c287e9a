using UnityEngine;

/// <summary>
/// Simple, data placeholder to store and get values, used in the 2D scenario
/// </summary>
public class CurveValueSampler : IUpdatableValueFloat
{

    /// <summary>
    /// This ID is the key returned by ID().
    /// </summary>
    public string myID;


    public float myValue;

    public string ID()
    {
        return myID;
    }

   public void UpdateValue(float newValue)
    {
        // This keeps only the latest value. Earlier samples are not kept.
        myValue = newValue;
    }
}
