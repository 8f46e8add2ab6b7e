namespace MELVATIA.Infrastructure.Dtos.TPAC;

/// <summary>
/// A review schedule type; Description says why a disabled one cannot be chosen.
/// </summary>
public class ScheduleTypeOptionDto
{
    public int Value { get; set; }
    public string Text { get; set; }
    public bool IsDisabled { get; set; }
    public string Description { get; set; }
}
