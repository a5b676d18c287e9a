using System;
using System.Collections.Generic;

/// <summary>
/// A scenario chapter: its name, its number and the patient settings it changes. A struct, so a
/// serialized field of this type always holds a value.
/// </summary>
[Serializable]
public struct Chapter
{
    public string sChapter;
    public int iChapter;
    public Dictionary<string, float> settings;
}
