namespace MELVATIA.Common.SerializedObjects;

public class FinancialLineItemData
{
    public decimal? LaborHours { get; set; }
    public decimal? LaborCost { get; set; }
    public decimal? Cost { get; set; }
    public decimal? TotalValue { get; set; }

    /// <summary>
    /// Labor cost per hour; 0 without hours.
    /// </summary>
    public decimal CompositeRate => LaborHours.GetValueOrDefault() == 0 ? 0 : LaborCost.GetValueOrDefault() / LaborHours.Value;

    public decimal ProfitDollars => TotalValue.GetValueOrDefault() - Cost.GetValueOrDefault();

    /// <summary>
    /// ProfitDollars in percent of TotalValue; 0 without a value.
    /// </summary>
    public decimal ProfitMargin => TotalValue.GetValueOrDefault() == 0 ? 0 : ProfitDollars / TotalValue.Value * 100;
}
