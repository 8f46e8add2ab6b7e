namespace MELVATIA.Model.PnB.Enums;

/// <summary>
/// The alerts a project can raise.
/// </summary>
public enum ProjectActionTypeEnum
{
    EndDateOverdue,
    EstimatedStartDateOverdue,
    BiddingDueDateOverdue,
    LeadProjectManagerNotSelected,
    ProjectNotConnectedToJPACC,
    SinglePointOfReviewIsDueSoon,
    SinglePointOfReviewScheduleNeeded,
    SinglePointOfReviewIsOverdue,
}
