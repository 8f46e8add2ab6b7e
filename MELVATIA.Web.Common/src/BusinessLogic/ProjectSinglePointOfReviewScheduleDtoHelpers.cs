using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos.TPAC;

namespace MELVATIA.Web.Common.BusinessLogic;

public static class ProjectSinglePointOfReviewScheduleDtoHelpers
{
    /// <summary>
    /// Days before its date in which a review counts as due soon.
    /// </summary>
    public const int DueSoonDays = 30;

    /// <summary>
    /// No engineering fee (0 or less): NotRequired, there is nothing to review. Otherwise, against
    /// today (UTC): a date before today is Overdue, one within DueSoonDays is Pending, a later one
    /// NotDue.
    /// </summary>
    public static SinglePointOfReviewScheduleStatusEnum GetSPRScheduleStatus(this ProjectSinglePointOfReviewScheduleDto schedule, decimal engineeringFee)
    {
        var today = DateTime.UtcNow.Date;
        if (engineeringFee <= 0) return SinglePointOfReviewScheduleStatusEnum.NotRequired;
        if (schedule.ScheduledDate.Date < today) return SinglePointOfReviewScheduleStatusEnum.Overdue;
        if (schedule.ScheduledDate.Date <= today.AddDays(DueSoonDays)) return SinglePointOfReviewScheduleStatusEnum.Pending;
        return SinglePointOfReviewScheduleStatusEnum.NotDue;
    }
}
