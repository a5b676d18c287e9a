/// <summary>
/// A radio entry or button that can be switched selectable (true) or chosen/inactive (false).
/// </summary>
public interface IActivatable
{
    void Activate(bool activate);
}

/// <summary>
/// Marks a display that shows a value as a percentage of its range.
/// </summary>
public interface IPercentable
{
}
