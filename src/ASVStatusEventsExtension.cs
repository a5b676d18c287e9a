using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public static class ASVStatusEventsExtension
{
    
    /// <summary> check if me contains test </summary>
    public static bool contains(this ASVStatusEvents me, ASVStatusEvents test)
    {
        return (me & test) != 0;
    }
}
