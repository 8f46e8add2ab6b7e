namespace MELVATIA.Common.SerializedObjects;

/// <summary>
/// One changed property: its label and its old and new values.
/// </summary>
public class PropertyChangeTracker
{
    public string Name { get; set; }
    public object? From { get; set; }
    public object? To { get; set; }
}
