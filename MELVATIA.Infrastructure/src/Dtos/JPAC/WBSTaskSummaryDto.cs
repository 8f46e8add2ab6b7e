/*
 * Carries one cost code lookup's summary: InitialBLHB and BLHB, the observed and labor percents,
 * and counts of WBS changes and change orders.
 */
namespace MELVATIA.Infrastructure.Dtos.JPAC;

public class WBSTaskSummaryDto
{
    public int CostCodeLookupId { get; set; }
    public decimal? InitialBLHB { get; set; }
    public decimal? BLHB { get; set; }
    public decimal? CurrentObservedPercentComplete { get; set; }
    public decimal? PercentWorkForLaborCode { get; set; }
    public int WBSChangeCount { get; set; }
    public int ChangeOrderCount { get; set; }
}
