namespace MELVATIA.Infrastructure.Dtos.ChangeLog;

/// <summary>
/// A financial summary table: its column labels and its rows.
/// </summary>
public class FinancialsDto
{
    public string LineItemNameLabel { get; set; } = "";
    public string LaborHoursLabel { get; set; } = "Labor Hours";
    public string LaborCostLabel { get; set; } = "Labor Cost";
    public string CompositeRateLabel { get; set; } = "Composite Rate";
    public string CostLabel { get; set; } = "Cost";
    public string TotalValueLabel { get; set; } = "Total Value";
    public string ProfitMarginLabel { get; set; } = "Profit (Margin)";
    public List<FinancialLineItemDto> FinancialLineItems { get; set; } = new();

    /// <summary>
    /// The seed (a new one when null) with one Total row summing the change logs: SubmittedPrice as
    /// TotalValue, EstimatedCost as Cost, EstimatedLaborCost as LaborCost, EstimatedLaborHours as
    /// LaborHours. No change logs give a Total row of zeros.
    /// </summary>
    public static FinancialsDto GetTotals(FinancialsDto? seed, IEnumerable<ChangeLogDto>? changeLogs)
    {
        var totals = seed ?? new FinancialsDto();
        changeLogs ??= [];

        totals.FinancialLineItems = new List<FinancialLineItemDto>
        {
            new()
            {
                LineItemName = "Total",
                TotalValue = changeLogs.Sum(x => x.SubmittedPrice),
                Cost = changeLogs.Sum(x => x.EstimatedCost),
                LaborCost = changeLogs.Sum(x => x.EstimatedLaborCost),
                LaborHours = changeLogs.Sum(x => x.EstimatedLaborHours),
            }
        };

        return totals;
    }
}
