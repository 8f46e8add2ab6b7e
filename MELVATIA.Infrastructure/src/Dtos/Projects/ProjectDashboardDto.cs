/*
 * Holds what a project card shows: its name and numbers, status, open alerts, dates, money and
 * labor figures, composite rates and team names. SearchProjects returns a list of these. Nearly
 * every date and figure is nullable, so a card must handle a missing value for each one.
 */
using System.ComponentModel.DataAnnotations;
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos.ProjectActions;

namespace MELVATIA.Infrastructure.Dtos.Projects;

/// <summary>
/// A project's summary as shown on its card.
/// </summary>
public class ProjectDashboardDto
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string ProposalNumber { get; set; }
    public string ProjectNumber { get; set; }
    public string CustomerName { get; set; }
    public ProjectStatusTypeEnum ProjectStatusTypeId { get; set; }
    /// <summary>
    /// Has no initializer, so it is null unless the sender fills it; a reader must check before
    /// enumerating.
    /// </summary>
    public List<ProjectActionDto> ProjectActions { get; set; }

    /// <summary>
    /// Percent complete.
    /// </summary>
    public decimal? Completion { get; set; }

    [Display(Name = "Lead Project Manager")]
    public string LeadProjectManagerName { get; set; }

    [Display(Name = "Start Date")]
    public DateTime? StartDate { get; set; }

    [Display(Name = "Expected Start Date")]
    public DateTime? ExpectedStartDate { get; set; }

    [Display(Name = "End Date")]
    public DateTime? EndDate { get; set; }

    [Display(Name = "Expected End Date")]
    public DateTime? ExpectedEndDate { get; set; }

    [Display(Name = "Bid Due Date")]
    public DateTime? BidDueDate { get; set; }

    [Display(Name = "Awarded Date")]
    public DateTime? AwardedDate { get; set; }

    /// <summary>
    /// Contract, bid and cost values are separate fields; nothing in this type derives one from
    /// another.
    /// </summary>
    [Display(Name = "Contract Value")]
    public decimal? ContractValue { get; set; }

    [Display(Name = "Bid Value")]
    public decimal? BidValue { get; set; }

    [Display(Name = "Total Cost")]
    public decimal? TotalCost { get; set; }

    [Display(Name = "Estimated Cost")]
    public decimal? EstimatedCost { get; set; }

    [Display(Name = "Total Cost to Date")]
    public decimal? TotalCostToDate { get; set; }

    /// <summary>
    /// Actual, estimated and to-date labor hours are kept apart, as are the three composite rates
    /// below; none is computed here.
    /// </summary>
    [Display(Name = "Labor Hours")]
    public decimal? LaborHours { get; set; }

    [Display(Name = "Estimated Labor Hours")]
    public decimal? EstimatedLaborHours { get; set; }

    [Display(Name = "Total Labor Hours to Date")]
    public decimal? TotalLaborHoursToDate { get; set; }

    [Display(Name = "Composite Rate")]
    public decimal? CompositeRate { get; set; }

    [Display(Name = "Estimated Composite Rate")]
    public decimal? EstimatedCompositeRate { get; set; }

    [Display(Name = "Current Composite Rate")]
    public decimal? CurrentCompositeRate { get; set; }

    [Display(Name = "Lead Estimator")]
    public string LeadEstimatorName { get; set; }

    public string Description { get; set; }

    /// <summary>
    /// Each role's people arrive as one string, not as users, so the card gets no user ids for
    /// them.
    /// </summary>
    [Display(Name = "Project Managers")]
    public string ProjectManagerNames { get; set; }

    [Display(Name = "Project Coordinators")]
    public string ProjectCoordinatorNames { get; set; }

    [Display(Name = "Estimators")]
    public string EstimatorNames { get; set; }

    [Display(Name = "Field Leaders")]
    public string FieldLeaderNames { get; set; }

    /// <summary>
    /// Also has no initializer and may be null.
    /// </summary>
    public AuditFieldsDto AuditFields { get; set; }
}
