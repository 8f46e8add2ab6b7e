namespace MELVATIA.Common.Enums;

/// <summary>
/// Pending counts nowhere yet; Submitted has gone to the customer at its SubmittedPrice; Included
/// counts in the contract value.
/// </summary>
public enum ChangeLogStatusTypeEnum
{
    Pending,
    Submitted,
    Included,
}
