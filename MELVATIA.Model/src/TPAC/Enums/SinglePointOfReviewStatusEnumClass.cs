namespace MELVATIA.Model.TPAC.Enums;

public static class SinglePointOfReviewStatusEnumClass
{
    /// <summary>
    /// A report in one of these statuses has been delivered, so its review alerts resolve.
    /// </summary>
    public static readonly SinglePointOfReviewStatusEnum[] IsDoneStatuses =
    {
        SinglePointOfReviewStatusEnum.Complete,
    };
}
