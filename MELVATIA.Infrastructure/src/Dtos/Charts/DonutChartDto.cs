/*
 * One slice of a donut chart: a category label and its value.
 */
namespace MELVATIA.Infrastructure.Dtos.Charts;

public class DonutChartDto
{
    public string Category { get; set; }
    public decimal Value { get; set; }
}
