/*
 * Serializable record pairing an identifier with a line colour and a vertical value.
 */
using UnityEngine;

[System.Serializable]
public class AdditionalLine
{
    public string id;
    public Color lineColor;
    public float yValue;
}
