/*
 * One project listing row: number, name, customer, and optional contract value and total cost.
 */
namespace MELVATIA.Infrastructure.Dtos.Reports;

public class ProjectListingDto
{
    public string ProjectNumber { get; set; }
    public string Name { get; set; }
    public string CustomerName { get; set; }
    public decimal? ContractValue { get; set; }
    public decimal? TotalCost { get; set; }
}
