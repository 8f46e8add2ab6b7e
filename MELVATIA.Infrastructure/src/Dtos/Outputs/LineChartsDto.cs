namespace MELVATIA.Infrastructure.Dtos.Outputs;

/// <summary>
/// Data of a line chart: the X values, and per series name one Y value for each X value.
/// </summary>
public class LineChartsDto<T>
{
    public List<T> Categories { get; set; } = new();
    public Dictionary<string, List<decimal?>> Series { get; set; } = new();
}
