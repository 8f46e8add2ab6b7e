namespace MELVATIA.Common.Enums;

/// <summary>
/// How a change log's price is set: typed in (Manual), or derived from cost and markup
/// (SubmittedPrice).
/// </summary>
public enum ChangeLogCalculationTypeEnum
{
    Manual,
    SubmittedPrice,
}
