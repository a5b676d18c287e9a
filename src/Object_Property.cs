/// <summary>
/// One named property of a user (e.g. "firstName"), kept as text.
/// </summary>
[System.Serializable]
public class Object_Property : BaseObject
{
    [UnityEngine.SerializeField]
    private string name;
    [UnityEngine.SerializeField]
    private string value;

    public Object_Property(string name, string value)
    {
        this.name = name;
        this.value = value;
    }

    public string Name
    {
        get { return name; }
    }

    public string Value
    {
        get { return value; }
        set { this.value = value; }
    }
}
