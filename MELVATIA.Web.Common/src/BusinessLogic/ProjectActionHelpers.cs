/*
 * Works out which open project actions belong to a page section, which of them a just-saved object
 * has resolved, and whether a section's recommended fields are filled in.
 * ReturnCompletedProjectActions sends each open action, by its type, to a private checker. The
 * checker pattern-matches the saved object against the DTO kinds it understands and appends the
 * action to a shared output list when the object shows the condition has cleared. Every checker
 * compares dates against one UTC timestamp taken per call, so a batch is judged at a single
 * instant. Object kinds a checker does not match leave the action open.
 */
using MELVATIA.Common.Constants;
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos.Enums;
using MELVATIA.Infrastructure.Dtos.Gateway;
using MELVATIA.Infrastructure.Dtos.JPAC;
using MELVATIA.Infrastructure.Dtos.PnB.Proposals;
using MELVATIA.Infrastructure.Dtos.ProjectActions;
using MELVATIA.Infrastructure.Dtos.Projects;
using MELVATIA.Infrastructure.Dtos.TPAC;
using MELVATIA.Model.PnB.Enums;

namespace MELVATIA.Web.Common.BusinessLogic;

public static class ProjectActionHelpers
{
    /// <summary>
    /// Action types shown on the project setup page, which gathers both date-overdue actions that
    /// the pursuit and profile sections show separately.
    /// </summary>
    public static readonly List<ProjectActionTypeEnum> ProjectSetupPageActions = new()
    {
        ProjectActionTypeEnum.EndDateOverdue,
        ProjectActionTypeEnum.EstimatedStartDateOverdue,
    };

    /// <summary>
    /// Returns a new list of the actions relevant to one section and leaves the input list
    /// untouched. JPAC and TPAC both select BiddingDueDateOverdue. For example, actions
    /// [EndDateOverdue, LeadProjectManagerNotSelected] filtered for ProjectProfile yield only the
    /// EndDateOverdue action.
    /// </summary>
    public static List<ProjectActionDto> FilterProjectActionsByProjectSection(ProjectSectionEnum projectSection, List<ProjectActionDto> actions)
    {
        // Starts as an empty list, so a section with no case below, such as Location or PSP, gets
        // an empty result rather than null.
        var list = new List<ProjectActionDto>();

        switch (projectSection)
        {
            case ProjectSectionEnum.ProjectSetup:
                list = actions.Where(x => ProjectSetupPageActions.Contains(x.ProjectActionTypeId)).ToList();
                break;
            case ProjectSectionEnum.PursuitInformation:
                list = actions.Where(x => x.ProjectActionTypeId == ProjectActionTypeEnum.EstimatedStartDateOverdue).ToList();
                break;
            case ProjectSectionEnum.ProjectProfile:
                list = actions.Where(x => x.ProjectActionTypeId == ProjectActionTypeEnum.EndDateOverdue).ToList();
                break;
            case ProjectSectionEnum.JPAC:
                list = actions.Where(x => x.ProjectActionTypeId == ProjectActionTypeEnum.BiddingDueDateOverdue).ToList();
                break;
            case ProjectSectionEnum.TPAC:
                list = actions.Where(x => x.ProjectActionTypeId == ProjectActionTypeEnum.BiddingDueDateOverdue).ToList();
                break;
            case ProjectSectionEnum.ProjectTeam:
                list = actions.Where(x => x.ProjectActionTypeId == ProjectActionTypeEnum.LeadProjectManagerNotSelected).ToList();
                break;
        }

        return list;
    }

    /// <summary>
    /// Returns the subset of openActions that obj resolves, keeping their order. obj is the saved
    /// DTO and decides which branch each checker takes. args is passed only to the single point of
    /// review due and overdue checkers. When obj is a ProjectSetupDataDto whose TPAC project is in
    /// use, those checkers read args[0] as the review schedule and args[1] as the engineering fee
    /// as a decimal.
    /// </summary>
    public static List<ProjectActionDto> ReturnCompletedProjectActions(object obj, List<ProjectActionDto> openActions, params object[] args)
    {
        var output = new List<ProjectActionDto>();
        // Taken once, outside the loop, so every date comparison in this batch uses the same
        // instant.
        var timestamp = DateTime.UtcNow;

        foreach (var action in openActions)
        {
            switch (action.ProjectActionTypeId)
            {
                case ProjectActionTypeEnum.EstimatedStartDateOverdue:
                    GetEstimatedStartDateOverDueCompleted(obj, output, timestamp, action);
                    break;

                case ProjectActionTypeEnum.BiddingDueDateOverdue:
                    GetBidDueDateOverDueCompleted(obj, output, timestamp, action);
                    break;

                case ProjectActionTypeEnum.EndDateOverdue:
                    GetProjectEndDateOverdueCompleted(obj, output, timestamp, action);
                    break;

                case ProjectActionTypeEnum.ProjectNotConnectedToJPACC:
                    GetProjectNotConnectedToJPACCCompleted(obj, output, action);
                    break;

                case ProjectActionTypeEnum.SinglePointOfReviewIsDueSoon:
                    GetSinglePointOfReviewIsDueCompleted(obj, output, action, timestamp, args);
                    break;

                case ProjectActionTypeEnum.SinglePointOfReviewScheduleNeeded:
                    GetSinglePointOfReviewScheduleNeededCompleted(obj, output, action, timestamp);
                    break;

                case ProjectActionTypeEnum.SinglePointOfReviewIsOverdue:
                    GetSinglePointOfReviewIsOverdueCompleted(obj, output, action, timestamp, args);
                    break;

                case ProjectActionTypeEnum.LeadProjectManagerNotSelected:
                    GetLeadProjectManagerNotSelected(obj, output, action);
                    break;
                // An action type with no case throws and discards any completions already
                // collected. A new ProjectActionTypeEnum value that can reach this method
                // therefore needs its own case here.
                default:
                    throw new Exception($"ReturnCompletedProjectActions {action} not found.");
            }
        }

        return output;
    }

    /// <summary>
    /// Checks only the field groups that belong to the section. ProjectSetup checks all four
    /// groups, and PSP, Location, ProjectTeam and ProjectProfile each check one. Any other section
    /// returns true. The method returns false at the first missing field and does not report which
    /// one it was.
    /// </summary>
    public static bool AreRecommendedFieldsComplete(ProjectSetupDto projectSetupDto, ProjectTeamDto projectTeamDto, ProjectSectionEnum projectSection)
    {
        if (projectSection == ProjectSectionEnum.ProjectSetup || projectSection == ProjectSectionEnum.PSP)
        {
            // The != true comparison fails the check when Data is null, when ProjectTypes is null,
            // or when no project type is checked.
            if (projectSetupDto.Data?.ProjectTypes?.Any(w => w.IsChecked) != true ||
                !projectSetupDto.MarketSectorId.HasValue ||
                !projectSetupDto.IsMinorityParticipationGoal.HasValue ||
                !projectSetupDto.MarketSegmentId.HasValue ||
                !projectSetupDto.MarketCategoryId.HasValue ||
                !projectSetupDto.MarketSubcategoryId.HasValue)
            {
                return false;
            }
        }

        if (projectSection == ProjectSectionEnum.ProjectSetup || projectSection == ProjectSectionEnum.Location)
        {
            // City is tested only for null, so an empty city string passes. The district and both
            // coordinates must have values.
            if (projectSetupDto.AddressObjDto == null || projectSetupDto.AddressObjDto.City == null || !projectSetupDto.AddressObjDto.GoverningDistrictId.HasValue || !projectSetupDto.AddressObjDto.Latitude.HasValue || !projectSetupDto.AddressObjDto.Longitude.HasValue)
            {
                return false;
            }
        }

        if (projectSection == ProjectSectionEnum.ProjectSetup || projectSection == ProjectSectionEnum.ProjectTeam)
        {
            // The lead roles must be set, and each of the three role lists needs at least one
            // member. The lists are not null-checked, because Any is called on them directly.
            if (projectTeamDto.LeadProjectManager == null ||
                projectTeamDto.LeadEstimator == null ||
                projectTeamDto.FieldLeader == null ||
                !projectTeamDto.ProjectManagers.Any() ||
                !projectTeamDto.Estimators.Any() ||
                !projectTeamDto.ProjectCoordinators.Any())
            {
                return false;
            }
        }

        if (projectSection == ProjectSectionEnum.ProjectSetup || projectSection == ProjectSectionEnum.ProjectProfile)
        {
            // Contract fields are required only once the status is in PostContractStatuses. Before
            // that, the profile section passes without them.
            if (Statuses.PostContractStatuses.Contains(projectSetupDto.ProjectStatusTypeId))
            {
                if (projectSetupDto.ContractDto == null ||
                    projectSetupDto.ContractDto.ProjectNumber == null ||
                    !projectSetupDto.ContractDto.ContractTypeId.HasValue ||
                    !projectSetupDto.ContractDto.IsTaxExempt.HasValue)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// A JPAC details save resolves the action when it carries a positive JPAC project id or is
    /// flagged as not being in JPAC. A status update or a setup save resolves it whenever the
    /// status is anything other than Complete.
    /// </summary>
    private static void GetProjectNotConnectedToJPACCCompleted(
                                                               object obj,
                                                               List<ProjectActionDto> completedActions,
                                                               ProjectActionDto action)
    {
        switch (obj)
        {
            case JPACDetailsDto jpacDetailsDto:
                if ((jpacDetailsDto.JpacProjectID > 0) || jpacDetailsDto.JpacProjectNotInJPAC)
                {
                    completedActions.Add(action);
                }
                break;

            case ProjectStatusUpdateDto projectStatusUpdateDto:
                if (projectStatusUpdateDto.ProjectStatusTypeId != ProjectStatusTypeEnum.Complete)
                {
                    completedActions.Add(action);
                }
                break;

            case ProjectSetupDataDto projectDataDto:
                if (projectDataDto.ProjectSetupDto.ProjectStatusTypeId != ProjectStatusTypeEnum.Complete)
                {
                    completedActions.Add(action);
                }
                break;
        }
    }

    /// <summary>
    /// A setup save resolves the action when the contract end date is now or later, or when the
    /// status is neither Closeout nor Complete. A status update resolves it on status alone. For
    /// example, an end date of yesterday with status Complete stays open, while the same date with
    /// status Awarded is resolved.
    /// </summary>
    private static void GetProjectEndDateOverdueCompleted(
                                                          object obj,
                                                          List<ProjectActionDto> completedActions,
                                                          DateTime timestamp,
                                                          ProjectActionDto action)
    {
        switch (obj)
        {
            case ProjectSetupDataDto projectSetupDataDto:
                // When ContractDto is null, the lifted comparison yields false, so only the status
                // test can resolve the action.
                if ((projectSetupDataDto.ProjectSetupDto.ContractDto?.EndDate >= timestamp) ||
                    (projectSetupDataDto.ProjectSetupDto.ProjectStatusTypeId != ProjectStatusTypeEnum.Closeout &&
                    projectSetupDataDto.ProjectSetupDto.ProjectStatusTypeId != ProjectStatusTypeEnum.Complete))
                {
                    completedActions.Add(action);
                }
                break;

            case ProjectStatusUpdateDto projectStatusUpdateDto:
                if (projectStatusUpdateDto.ProjectStatusTypeId != ProjectStatusTypeEnum.Closeout &&
                    projectStatusUpdateDto.ProjectStatusTypeId != ProjectStatusTypeEnum.Complete)
                {
                    completedActions.Add(action);
                }
                break;
        }
    }

    /// <summary>
    /// Bidding and proposal version saves resolve the action when the bid due date has moved to now
    /// or later. Status and setup saves resolve it when the status is anything but Awarded or Lost.
    /// </summary>
    private static void GetBidDueDateOverDueCompleted(
                                                      object obj,
                                                      List<ProjectActionDto> completedActions,
                                                      DateTime timestamp,
                                                      ProjectActionDto action)
    {
        switch (obj)
        {
            case BiddingDto biddingDto:
                if (biddingDto.BidDueDate >= timestamp)
                {
                    completedActions.Add(action);
                }
                break;

            case ProposalVersionChangeDto proposalVersionChangeDto:
                if (proposalVersionChangeDto.BidDueDate >= timestamp)
                {
                    completedActions.Add(action);
                }
                break;

            case ProjectStatusUpdateDto projectStatusUpdateDto:
                if (projectStatusUpdateDto.ProjectStatusTypeId != ProjectStatusTypeEnum.Awarded &&
                    projectStatusUpdateDto.ProjectStatusTypeId != ProjectStatusTypeEnum.Lost)
                {
                    completedActions.Add(action);
                }
                break;

            case ProjectSetupDataDto projectSetupDataDto:
                if (projectSetupDataDto.ProjectSetupDto.ProjectStatusTypeId != ProjectStatusTypeEnum.Awarded &&
                    projectSetupDataDto.ProjectSetupDto.ProjectStatusTypeId != ProjectStatusTypeEnum.Lost)
                {
                    completedActions.Add(action);
                }
                break;
        }
    }

    /// <summary>
    /// A setup save resolves the action when the expected start date is now or later, or when the
    /// status has left the pipeline statuses. A status update can resolve it only by leaving the
    /// pipeline, since it carries no start date.
    /// </summary>
    private static void GetEstimatedStartDateOverDueCompleted(
                                                              object obj,
                                                              List<ProjectActionDto> completedActions,
                                                              DateTime timestamp,
                                                              ProjectActionDto action)
    {
        switch (obj)
        {
            case ProjectSetupDataDto projectSetupDataDto:
                // Both conditions are joined by OR, so a past start date still resolves the action
                // once the status moves out of the pipeline.
                if (projectSetupDataDto.PnBProjectDto.ExpectedStartDate >= timestamp ||
                    !Statuses.PipelineStatuses.Contains(projectSetupDataDto.ProjectSetupDto.ProjectStatusTypeId))

                {
                    completedActions.Add(action);
                }
                break;

            case ProjectStatusUpdateDto projectStatusUpdateDto:
                if (!Statuses.PipelineStatuses.Contains(projectStatusUpdateDto.ProjectStatusTypeId))
                {
                    completedActions.Add(action);
                }
                break;
        }
    }

    /// <summary>
    /// Resolves a single point of review due-soon action. A setup save with TPAC turned off
    /// resolves it at once. With TPAC on, it recomputes the schedule status from args and resolves
    /// the action unless that status is still Pending. A null TPACProjectDto leaves the action
    /// open.
    /// </summary>
    private static void GetSinglePointOfReviewIsDueCompleted(
                                                             object obj,
                                                             List<ProjectActionDto> completedActions,
                                                             ProjectActionDto action,
                                                             DateTime timestamp,
                                                             params object[] args)
    {
        switch (obj)
        {
            case ProjectSetupDataDto projectSetupDataDto:
                if (projectSetupDataDto.TPACProjectDto != null)
                {
                    if (!projectSetupDataDto.TPACProjectDto.UseTPAC)
                    {
                        completedActions.Add(action);
                        return;
                    }

                    // If either argument is missing from its slot or has a different type, the
                    // pattern fails and the action stays open.
                    if (args[0] is ProjectSinglePointOfReviewScheduleDto sprSchedule &&
                        args[1] is decimal engineeringFee)
                    {
                        var status = sprSchedule.GetSPRScheduleStatus(engineeringFee);
                        if (status != SinglePointOfReviewScheduleStatusEnum.Pending)
                        {
                            completedActions.Add(action);
                        }
                    }
                }
                break;

            case ProjectSinglePointOfReviewDto projectSinglePointOfReviewDto:
                // A review save resolves the action only when its report status is one of the done
                // statuses. A review with null Data leaves it open.
                if (projectSinglePointOfReviewDto.Data != null &&
                    Model.TPAC.Enums.SinglePointOfReviewStatusEnumClass.IsDoneStatuses.Contains(projectSinglePointOfReviewDto.Data.ReportStatus))
                {
                    completedActions.Add(action);
                }
                break;

            case ProjectSinglePointOfReviewScheduleDto projectSinglePointOfReviewScheduleDto:
                // A schedule save resolves the action when the review has been moved to now or
                // later.
                if (projectSinglePointOfReviewScheduleDto.ScheduledDate >= timestamp)
                {
                    completedActions.Add(action);
                }
                break;
        }
    }

    /// <summary>
    /// A setup save resolves the action only when TPAC is explicitly off. A setup save with TPAC
    /// on, or with no TPAC project, leaves it open. A schedule save resolves it when the scheduled
    /// date is now or later.
    /// </summary>
    private static void GetSinglePointOfReviewScheduleNeededCompleted(
                                                                      object obj,
                                                                      List<ProjectActionDto> completedActions,
                                                                      ProjectActionDto action,
                                                                      DateTime timestamp)
    {
        switch (obj)
        {
            case ProjectSetupDataDto projectSetupDataDto:
                if (projectSetupDataDto.TPACProjectDto != null && !projectSetupDataDto.TPACProjectDto.UseTPAC)
                {
                    completedActions.Add(action);
                }
                break;

            case ProjectSinglePointOfReviewScheduleDto projectSinglePointOfReviewScheduleDto:
                if (projectSinglePointOfReviewScheduleDto.ScheduledDate >= timestamp)
                {
                    completedActions.Add(action);
                }
                break;
        }
    }

    /// <summary>
    /// Mirrors the due-soon checker but resolves the action unless the recomputed schedule status
    /// is Overdue. For example, a recomputed status of Pending resolves this overdue action, while
    /// that same status would leave a due-soon action open.
    /// </summary>
    private static void GetSinglePointOfReviewIsOverdueCompleted(
                                                                 object obj,
                                                                 List<ProjectActionDto> completedActions,
                                                                 ProjectActionDto action,
                                                                 DateTime timestamp,
                                                                 params object[] args)
    {
        switch (obj)
        {
            case ProjectSetupDataDto projectSetupDataDto:
                if (projectSetupDataDto.TPACProjectDto != null)
                {
                    if (!projectSetupDataDto.TPACProjectDto.UseTPAC)
                    {
                        completedActions.Add(action);
                        return;
                    }

                    // Reads the same two positional arguments as the due-soon checker, so callers
                    // pass one args array that serves both action types.
                    if (args[0] is ProjectSinglePointOfReviewScheduleDto sprSchedule &&
                        args[1] is decimal engineeringFee)
                    {
                        var status = sprSchedule.GetSPRScheduleStatus(engineeringFee);
                        if (status != SinglePointOfReviewScheduleStatusEnum.Overdue)
                        {
                            completedActions.Add(action);
                        }
                    }
                }
                break;

            case ProjectSinglePointOfReviewDto projectSinglePointOfReviewDto:
                // The same done-status rule as the due-soon checker, so finishing the review
                // clears both the due-soon and the overdue actions.
                if (projectSinglePointOfReviewDto.Data != null &&
                    Model.TPAC.Enums.SinglePointOfReviewStatusEnumClass.IsDoneStatuses.Contains(projectSinglePointOfReviewDto.Data.ReportStatus))
                {
                    completedActions.Add(action);
                }
                break;

            case ProjectSinglePointOfReviewScheduleDto projectSinglePointOfReviewScheduleDto:
                if (projectSinglePointOfReviewScheduleDto.ScheduledDate >= timestamp)
                {
                    completedActions.Add(action);
                }
                break;
        }
    }

    /// <summary>
    /// Only a setup save whose team has a lead project manager resolves this action. Any other
    /// object kind, or a null team, leaves it open.
    /// </summary>
    private static void GetLeadProjectManagerNotSelected(object obj, List<ProjectActionDto> completedActions, ProjectActionDto action)
    {
        if (obj is ProjectSetupDataDto projectSetupDataDto)
        {
            if (projectSetupDataDto.ProjectTeamDto != null && projectSetupDataDto.ProjectTeamDto.LeadProjectManager != null)
            {
                completedActions.Add(action);
            }
        }
    }
}
