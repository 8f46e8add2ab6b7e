/*
 * Exercises ProjectActionHelpers on three questions: which project actions each page section
 * shows, when an incoming update resolves a pending action, and whether a section's recommended
 * fields are filled. ReturnCompletedProjectActions takes an update object of one of several DTO
 * types, plus optional extra arguments, and returns the given actions that the update resolves.
 * Done wraps a single action and reduces that result to yes or no. Setup, Status, Scheduled and
 * Report build the update DTOs. Complete builds a fully filled setup and team so that each case
 * can remove one field.
 */
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos;
using MELVATIA.Infrastructure.Dtos.Contracts;
using MELVATIA.Infrastructure.Dtos.Enums;
using MELVATIA.Infrastructure.Dtos.Gateway;
using MELVATIA.Infrastructure.Dtos.JPAC;
using MELVATIA.Infrastructure.Dtos.PnB.Proposals;
using MELVATIA.Infrastructure.Dtos.ProjectActions;
using MELVATIA.Infrastructure.Dtos.Projects;
using MELVATIA.Infrastructure.Dtos.TPAC;
using MELVATIA.Infrastructure.Dtos.Users;
using MELVATIA.Model.PnB.Enums;
using MELVATIA.Model.SerializedObjects;
using MELVATIA.Model.TPAC.Enums;
using MELVATIA.Model.TPAC.SerializedObjects;
using MELVATIA.Web.Common.BusinessLogic;
using static MELVATIA.Model.PnB.Enums.ProjectActionTypeEnum;
using PnBProject = MELVATIA.Infrastructure.Dtos.PnB.ProjectDto;
using TPACProject = MELVATIA.Infrastructure.Dtos.TPAC.ProjectDto;

namespace MELVATIA.Tests.WebCommon;

public class ProjectActionHelpersTests
{
    /// <summary>
    /// Fixed when the class is first used: Later is 100 days ahead, past the due-soon window, and
    /// Earlier is one day in the past.
    /// </summary>
    private static readonly DateTime Later = DateTime.UtcNow.AddDays(100), Earlier = DateTime.UtcNow.AddDays(-1);

    /// <summary>
    /// Each section keeps only its own action types; Location keeps none.
    /// </summary>
    [Theory]
    [InlineData(ProjectSectionEnum.ProjectSetup, new[] { EndDateOverdue, EstimatedStartDateOverdue })]
    [InlineData(ProjectSectionEnum.PursuitInformation, new[] { EstimatedStartDateOverdue })]
    [InlineData(ProjectSectionEnum.ProjectProfile, new[] { EndDateOverdue })]
    [InlineData(ProjectSectionEnum.JPAC, new[] { BiddingDueDateOverdue })]
    [InlineData(ProjectSectionEnum.TPAC, new[] { BiddingDueDateOverdue })]
    [InlineData(ProjectSectionEnum.ProjectTeam, new[] { LeadProjectManagerNotSelected })]
    [InlineData(ProjectSectionEnum.Location, new ProjectActionTypeEnum[0])]
    public void FilterProjectActionsByProjectSection_KeepsTheSectionsActions(ProjectSectionEnum section, ProjectActionTypeEnum[] expected)
    {
        // One action per enum value, so the filter is checked against every type at once.
        var actions = Enum.GetValues<ProjectActionTypeEnum>().Select(t => new ProjectActionDto { ProjectActionTypeId = t }).ToList();

        var shown = ProjectActionHelpers.FilterProjectActionsByProjectSection(section, actions);

        // Sorted so the comparison does not depend on the order in which the filter returns
        // actions.
        Assert.Equal(expected, shown.Select(a => a.ProjectActionTypeId).Order());
    }

    /// <summary>
    /// True when the single action comes back as completed; the extra arguments pass straight
    /// through to the helper.
    /// </summary>
    private static bool Done(ProjectActionTypeEnum type, object update, params object[] args) =>
        ProjectActionHelpers.ReturnCompletedProjectActions(update, [new ProjectActionDto { ProjectActionTypeId = type }], args).Count == 1;

    /// <summary>
    /// Optional parts are left out when not given. No end date means no contract, a null TPAC flag
    /// means no TPAC project, and the team has no lead unless one is passed.
    /// </summary>
    private static ProjectSetupDataDto Setup(ProjectStatusTypeEnum status = ProjectStatusTypeEnum.Draft, DateTime? start = null,
        DateTime? end = null, bool? useTpac = null, UserDto? lead = null) => new()
    {
        ProjectSetupDto = new ProjectSetupDto { ProjectStatusTypeId = status, ContractDto = end == null ? null : new ContractDto { EndDate = end } },
        PnBProjectDto = new PnBProject { ExpectedStartDate = start },
        TPACProjectDto = useTpac == null ? null : new TPACProject { UseTPAC = useTpac.Value },
        ProjectTeamDto = new ProjectTeamDto { LeadProjectManager = lead },
    };

    private static ProjectStatusUpdateDto Status(ProjectStatusTypeEnum status) => new() { ProjectStatusTypeId = status };

    private static ProjectSinglePointOfReviewScheduleDto Scheduled(DateTime date) => new() { ScheduledDate = date };

    private static ProjectSinglePointOfReviewDto Report(SinglePointOfReviewStatusEnum status) => new() { Data = new SinglePointOfReviewData { ReportStatus = status } };

    [Fact]
    public void ReturnCompletedProjectActions_ReturnsOnlyTheResolvedOnes()
    {
        var open = new List<ProjectActionDto> { new() { ProjectActionTypeId = EndDateOverdue }, new() { ProjectActionTypeId = EstimatedStartDateOverdue } };

        // A move to Complete resolves the start-date alert but not the end-date one.
        var done = ProjectActionHelpers.ReturnCompletedProjectActions(Status(ProjectStatusTypeEnum.Complete), open);

        // The result holds the same action object that was passed in.
        Assert.Equal([open[1]], done);
    }

    [Fact]
    public void EstimatedStartDateOverdue_ResolvesOnALaterStartOrLeavingThePipeline()
    {
        // A draft with a future start resolves the alert. An Active project resolves it even with
        // a past start, but a Submitted one does not.
        Assert.True(Done(EstimatedStartDateOverdue, Setup(start: Later)));
        Assert.True(Done(EstimatedStartDateOverdue, Setup(ProjectStatusTypeEnum.Active, Earlier)));
        Assert.False(Done(EstimatedStartDateOverdue, Setup(ProjectStatusTypeEnum.Submitted, Earlier)));
        // A status update to Awarded resolves it and one to PrebackLog does not. A bidding update
        // does not resolve this action at all.
        Assert.True(Done(EstimatedStartDateOverdue, Status(ProjectStatusTypeEnum.Awarded)));
        Assert.False(Done(EstimatedStartDateOverdue, Status(ProjectStatusTypeEnum.PrebackLog)));
        Assert.False(Done(EstimatedStartDateOverdue, new BiddingDto { BidDueDate = Later }));
    }

    [Fact]
    public void BiddingDueDateOverdue_ResolvesOnALaterDueDateOrAStatusOtherThanAwardedOrLost()
    {
        // A bid due date from a bidding update or a proposal version change resolves the alert
        // only when it is in the future. A proposal change without a date does not resolve it.
        Assert.True(Done(BiddingDueDateOverdue, new BiddingDto { BidDueDate = Later }));
        Assert.False(Done(BiddingDueDateOverdue, new BiddingDto { BidDueDate = Earlier }));
        Assert.True(Done(BiddingDueDateOverdue, new ProposalVersionChangeDto { BidDueDate = Later }));
        Assert.False(Done(BiddingDueDateOverdue, new ProposalVersionChangeDto()));
        // Whether it comes through a status update or a setup, Submitted and Active resolve it
        // while Lost and Awarded keep it open.
        Assert.True(Done(BiddingDueDateOverdue, Status(ProjectStatusTypeEnum.Submitted)));
        Assert.False(Done(BiddingDueDateOverdue, Status(ProjectStatusTypeEnum.Lost)));
        Assert.True(Done(BiddingDueDateOverdue, Setup(ProjectStatusTypeEnum.Active)));
        Assert.False(Done(BiddingDueDateOverdue, Setup(ProjectStatusTypeEnum.Awarded)));
    }

    [Fact]
    public void EndDateOverdue_ResolvesOnALaterEndDateOrAStatusOtherThanCloseoutOrComplete()
    {
        // In Closeout only a future contract end date resolves it. Complete without a contract
        // stays open, and Active resolves it by status alone.
        Assert.True(Done(EndDateOverdue, Setup(ProjectStatusTypeEnum.Closeout, end: Later)));
        Assert.False(Done(EndDateOverdue, Setup(ProjectStatusTypeEnum.Closeout, end: Earlier)));
        Assert.False(Done(EndDateOverdue, Setup(ProjectStatusTypeEnum.Complete)));
        Assert.True(Done(EndDateOverdue, Setup(ProjectStatusTypeEnum.Active)));
        // A status update behaves like the setup: Active resolves it, Complete does not.
        Assert.True(Done(EndDateOverdue, Status(ProjectStatusTypeEnum.Active)));
        Assert.False(Done(EndDateOverdue, Status(ProjectStatusTypeEnum.Complete)));
    }

    [Fact]
    public void ProjectNotConnectedToJPACC_ResolvesOnAJpacIdOrNotInJpacOrAStatusOtherThanComplete()
    {
        // A positive JPAC project id or the not-in-JPAC flag resolves it; an id of 0 counts as not
        // connected.
        Assert.True(Done(ProjectNotConnectedToJPACC, new JPACDetailsDto { JpacProjectID = 4 }));
        Assert.True(Done(ProjectNotConnectedToJPACC, new JPACDetailsDto { JpacProjectNotInJPAC = true }));
        Assert.False(Done(ProjectNotConnectedToJPACC, new JPACDetailsDto { JpacProjectID = 0 }));
        // Whether the status comes from an update or a setup, only Complete keeps it open.
        Assert.True(Done(ProjectNotConnectedToJPACC, Status(ProjectStatusTypeEnum.Active)));
        Assert.False(Done(ProjectNotConnectedToJPACC, Status(ProjectStatusTypeEnum.Complete)));
        Assert.True(Done(ProjectNotConnectedToJPACC, Setup(ProjectStatusTypeEnum.Closeout)));
        Assert.False(Done(ProjectNotConnectedToJPACC, Setup(ProjectStatusTypeEnum.Complete)));
    }

    /// <summary>
    /// With TPAC on, a schedule 10 days out keeps due-soon open and closes overdue, and 100 days
    /// out closes due-soon. A schedule one day past closes due-soon and keeps overdue open.
    /// </summary>
    [Theory]
    [InlineData(SinglePointOfReviewIsDueSoon, 10, true)]
    [InlineData(SinglePointOfReviewIsDueSoon, 100, false)]
    [InlineData(SinglePointOfReviewIsDueSoon, -1, false)]
    [InlineData(SinglePointOfReviewIsOverdue, 10, false)]
    [InlineData(SinglePointOfReviewIsOverdue, -1, true)]
    public void SinglePointOfReviewAlerts_WithTPAC_StayOpenWhileTheScheduleIsInTheirState(ProjectActionTypeEnum type, int days, bool open)
    {
        // The extra arguments are the schedule and a decimal; the action is open when Done is
        // false.
        Assert.Equal(!open, Done(type, Setup(useTpac: true), Scheduled(DateTime.UtcNow.AddDays(days)), 1000m));
    }

    [Theory]
    [InlineData(SinglePointOfReviewIsDueSoon)]
    [InlineData(SinglePointOfReviewIsOverdue)]
    public void SinglePointOfReviewAlerts_ResolveWithoutTPACOrADoneReportOrALaterSchedule(ProjectActionTypeEnum type)
    {
        // A setup with TPAC off resolves both alerts, but a setup with no TPAC project does not.
        // TPAC on with a past schedule stays open, even with a string as the extra argument.
        Assert.True(Done(type, Setup(useTpac: false)));
        Assert.False(Done(type, Setup()));
        Assert.False(Done(type, Setup(useTpac: true), Scheduled(Earlier), "fee"));
        // A Complete report resolves both alerts. An in-progress report or one with no data leaves
        // them open.
        Assert.True(Done(type, Report(SinglePointOfReviewStatusEnum.Complete)));
        Assert.False(Done(type, Report(SinglePointOfReviewStatusEnum.InProgress)));
        Assert.False(Done(type, new ProjectSinglePointOfReviewDto()));
        // A schedule update alone resolves them when its date is in the future.
        Assert.True(Done(type, Scheduled(Later)));
        Assert.False(Done(type, Scheduled(Earlier)));
    }

    [Fact]
    public void SinglePointOfReviewScheduleNeeded_ResolvesWithoutTPACOrOnALaterSchedule()
    {
        // Closes when TPAC is off or a future schedule arrives. TPAC on, no TPAC project or a past
        // schedule leave it open.
        Assert.True(Done(SinglePointOfReviewScheduleNeeded, Setup(useTpac: false)));
        Assert.False(Done(SinglePointOfReviewScheduleNeeded, Setup(useTpac: true)));
        Assert.False(Done(SinglePointOfReviewScheduleNeeded, Setup()));
        Assert.True(Done(SinglePointOfReviewScheduleNeeded, Scheduled(Later)));
        Assert.False(Done(SinglePointOfReviewScheduleNeeded, Scheduled(Earlier)));
    }

    [Fact]
    public void LeadProjectManagerNotSelected_ResolvesOnlyOnASetupWithALead()
    {
        // Only a setup whose team has a lead resolves it. A setup with no team object, or any
        // status update, leaves it open without throwing.
        Assert.True(Done(LeadProjectManagerNotSelected, Setup(lead: new UserDto { UserId = 1 })));
        Assert.False(Done(LeadProjectManagerNotSelected, Setup()));
        Assert.False(Done(LeadProjectManagerNotSelected, new ProjectSetupDataDto { ProjectSetupDto = new ProjectSetupDto() }));
        Assert.False(Done(LeadProjectManagerNotSelected, Status(ProjectStatusTypeEnum.Active)));
    }

    [Fact]
    public void UnknownActionType_Throws()
    {
        // An action type the helper has no rule for throws a plain Exception instead of being
        // reported as open or done.
        Assert.Throws<Exception>(() => Done((ProjectActionTypeEnum)99, Status(ProjectStatusTypeEnum.Active)));
    }

    /// <summary>
    /// Fills every field the recommended-field checks look at: one of two project types is checked,
    /// and the same user fills every team role.
    /// </summary>
    private static (ProjectSetupDto, ProjectTeamDto) Complete(ProjectStatusTypeEnum status = ProjectStatusTypeEnum.Active)
    {
        var user = new UserDto { UserId = 1 };
        return (new ProjectSetupDto
        {
            Data = new ProjectSetupData { ProjectTypes = [new ProjectTypeData(), new ProjectTypeData { IsChecked = true }] },
            MarketSectorId = 1, IsMinorityParticipationGoal = false, MarketSegmentId = 1, MarketCategoryId = 1, MarketSubcategoryId = 1,
            AddressObjDto = new AddressObjDto { City = "Oslo", GoverningDistrictId = 1, Latitude = 1, Longitude = 2 },
            ProjectStatusTypeId = status,
            ContractDto = new ContractDto { ProjectNumber = "P1", ContractTypeId = 1, IsTaxExempt = false },
        }, new ProjectTeamDto { LeadProjectManager = user, LeadEstimator = user, FieldLeader = user, ProjectManagers = [user], Estimators = [user], ProjectCoordinators = [user] });
    }

    /// <summary>
    /// Project types count for PSP but not Location, and a missing coordinate fails Location but
    /// not ProjectTeam. The address, market subcategory, estimators and contract count for
    /// ProjectSetup. ProjectProfile ignores estimators, checks the tax-exempt flag and accepts no
    /// contract while Draft. JPAC passes even with empty DTOs.
    /// </summary>
    [Theory]
    [InlineData("", ProjectSectionEnum.ProjectSetup, true)]
    [InlineData("ProjectTypes", ProjectSectionEnum.PSP, false)]
    [InlineData("ProjectTypes", ProjectSectionEnum.Location, true)]
    [InlineData("MarketSubcategoryId", ProjectSectionEnum.ProjectSetup, false)]
    [InlineData("Longitude", ProjectSectionEnum.Location, false)]
    [InlineData("Longitude", ProjectSectionEnum.ProjectTeam, true)]
    [InlineData("Address", ProjectSectionEnum.ProjectSetup, false)]
    [InlineData("FieldLeader", ProjectSectionEnum.ProjectTeam, false)]
    [InlineData("Estimators", ProjectSectionEnum.ProjectSetup, false)]
    [InlineData("Estimators", ProjectSectionEnum.ProjectProfile, true)]
    [InlineData("IsTaxExempt", ProjectSectionEnum.ProjectProfile, false)]
    [InlineData("Contract", ProjectSectionEnum.ProjectSetup, false)]
    [InlineData("ContractWhileDraft", ProjectSectionEnum.ProjectProfile, true)]
    [InlineData("All", ProjectSectionEnum.JPAC, true)]
    public void AreRecommendedFieldsComplete_ChecksTheSectionsGroups(string missing, ProjectSectionEnum section, bool complete)
    {
        // Only the ContractWhileDraft case uses Draft status; every other case is Active.
        var (setup, team) = Complete(missing == "ContractWhileDraft" ? ProjectStatusTypeEnum.Draft : ProjectStatusTypeEnum.Active);
        switch (missing)
        {
            // Each case removes one thing: all checked project types, a market id, a coordinate,
            // the address, a team role, the estimators, the tax-exempt flag or the contract. The
            // All case replaces both DTOs with empty ones.
            case "ProjectTypes": setup.Data!.ProjectTypes!.ForEach(t => t.IsChecked = false); break;
            case "MarketSubcategoryId": setup.MarketSubcategoryId = null; break;
            case "Longitude": setup.AddressObjDto!.Longitude = null; break;
            case "Address": setup.AddressObjDto = null; break;
            case "FieldLeader": team.FieldLeader = null; break;
            case "Estimators": team.Estimators.Clear(); break;
            case "IsTaxExempt": setup.ContractDto!.IsTaxExempt = null; break;
            case "Contract" or "ContractWhileDraft": setup.ContractDto = null; break;
            case "All": (setup, team) = (new ProjectSetupDto(), new ProjectTeamDto()); break;
        }

        Assert.Equal(complete, ProjectActionHelpers.AreRecommendedFieldsComplete(setup, team, section));
    }
}
