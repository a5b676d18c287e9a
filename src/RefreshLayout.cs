using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rebuilds the layout groups under this object, e.g. after a window's texts changed.
/// </summary>
public class RefreshLayout : MonoBehaviour
{
    public void CheckForLayouts()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }
}
