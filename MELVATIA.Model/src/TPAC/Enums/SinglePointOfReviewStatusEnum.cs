namespace MELVATIA.Model.TPAC.Enums;

/// <summary>
/// The state of a review report.
/// </summary>
public enum SinglePointOfReviewStatusEnum
{
    NotStarted,
    InProgress,
    Complete,
}
