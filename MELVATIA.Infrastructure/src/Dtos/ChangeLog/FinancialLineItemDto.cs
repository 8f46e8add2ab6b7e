using MELVATIA.Common.SerializedObjects;

namespace MELVATIA.Infrastructure.Dtos.ChangeLog;

/// <summary>
/// One row of a financial summary.
/// </summary>
public class FinancialLineItemDto : FinancialLineItemData
{
    public string LineItemName { get; set; }
}
