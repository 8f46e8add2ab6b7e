/*
 * Carries the date a review is scheduled for; GetSPRScheduleStatus grades it.
 */
namespace MELVATIA.Infrastructure.Dtos.TPAC;

public class ProjectSinglePointOfReviewScheduleDto
{
    public DateTime ScheduledDate { get; set; }
}
