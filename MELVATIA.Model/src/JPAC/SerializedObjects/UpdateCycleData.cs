namespace MELVATIA.Model.JPAC.SerializedObjects;

/// <summary>
/// Whether updates are due on this day of the week.
/// </summary>
public class UpdateCycleData
{
    public DayOfWeek DayOfWeek { get; set; }
    public bool Value { get; set; }
}
