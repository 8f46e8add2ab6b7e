namespace MELVATIA.Common.Enums;

public static class ChangeLogStatusTypeEnumClass
{
    /// <summary>
    /// Statuses whose entry has gone to the customer or counts in the contract value, so its
    /// proposals, change order, hours, costs and price must be filled in.
    /// </summary>
    public static readonly ChangeLogStatusTypeEnum[] IsRequired =
    {
        ChangeLogStatusTypeEnum.Submitted,
        ChangeLogStatusTypeEnum.Included,
    };
}
