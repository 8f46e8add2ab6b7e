namespace MELVATIA.Common.SerializedObjects;

/// <summary>
/// The property changes of one recorded entity change, stored as JSON.
/// </summary>
public class EntityChangeTrackerData
{
    public List<PropertyChangeTracker> PropertyChanges { get; set; } = new();
}
