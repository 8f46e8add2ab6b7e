namespace MELVATIA.Common.Enums;

/// <summary>
/// Where a scheduled review stands against today; see GetSPRScheduleStatus.
/// </summary>
public enum SinglePointOfReviewScheduleStatusEnum
{
    NotRequired,
    NotDue,
    Pending,
    Overdue,
}
