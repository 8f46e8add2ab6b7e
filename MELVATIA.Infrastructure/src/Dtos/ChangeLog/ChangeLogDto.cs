using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos.ChangeOrders;
using MELVATIA.Infrastructure.Dtos.Projects;

namespace MELVATIA.Infrastructure.Dtos.ChangeLog;

public class ChangeLogDto
{
    /// <summary>
    /// 0 until the change log is saved.
    /// </summary>
    public int ChangeLogId { get; set; }

    [Display(Name = "Change Log #")]
    public string ChangeLogNumber { get; set; }

    public int ProjectId { get; set; }

    [Display(Name = "PCO #")]
    public string ProposedChangeOrderNumber { get; set; }

    [Display(Name = "Description")]
    public string Description { get; set; }

    [Display(Name = "Work Type")]
    public int WorkTypeLookupId { get; set; }

    /// <summary>
    /// ProposalId values.
    /// </summary>
    [Display(Name = "Proposals")]
    public IList<int>? SelectedProposals { get; set; }

    [Display(Name = "Change Order")]
    public ChangeOrderDto? SelectedChangeOrder { get; set; }

    [Display(Name = "Status")]
    public int CurrentStatusLookupId { get; set; }

    public ChangeLogStatusTypeEnum CurrentStatus { get; set; }

    [Display(Name = "Estimated Labor Hours")]
    public decimal? EstimatedLaborHours { get; set; }

    [Display(Name = "Estimated Labor Cost")]
    public decimal? EstimatedLaborCost { get; set; }

    [Display(Name = "Estimated Cost")]
    public decimal? EstimatedCost { get; set; }

    [Display(Name = "Markup Dollars")]
    public decimal? MarkupDollars { get; set; }

    [Display(Name = "Markup Percent")]
    public decimal? MarkupPercent { get; set; }

    [Display(Name = "Submitted Price")]
    public decimal? SubmittedPrice { get; set; }

    [Display(Name = "Markup By")]
    public bool ShowMarkupByPercent { get; set; }

    [Display(Name = "Use Estimated Cost Breakdown")]
    public bool UseEstimatedCostBreakdown { get; set; }

    /// <summary>
    /// The card's mode flags, set by the card from its parameters.
    /// </summary>
    [JsonIgnore]
    public bool UseProposalData { get; set; }

    [JsonIgnore]
    public bool UsePreContractData { get; set; }

    public List<ChangeLogCostCodeDto> ChangeLogCostCodes { get; set; }

    [Display(Name = "Reason")]
    public int? ChangeLogReasonLookupId { get; set; }

    [Display(Name = "Impact")]
    public int? ChangeLogImpactLookupId { get; set; }

    [Display(Name = "Requested By")]
    public int? ChangeLogRequestedByLookupId { get; set; }

    [Display(Name = "Tags")]
    public IList<ProjectTagDto>? ProjectTags { get; set; }

    /// <summary>
    /// Text of a note to add on save.
    /// </summary>
    [Display(Name = "New Note")]
    public string NewNote { get; set; }

    public List<ChangeLogNoteDto>? Notes { get; set; }

    public List<EntityChangeTrackerDto>? Histories { get; set; }

    /// <summary>
    /// Set when the user removes an unsaved entry.
    /// </summary>
    public bool Removed { get; set; }

    /// <summary>
    /// True for the blank entry the list appends: unsaved, with nothing entered yet. The proposals
    /// and cost codes it is created with do not count as entered; a cost amount does.
    /// </summary>
    [JsonIgnore]
    public bool IsBlankLine => ChangeLogId == 0
        && string.IsNullOrEmpty(ProposedChangeOrderNumber) && string.IsNullOrEmpty(Description) && string.IsNullOrEmpty(NewNote)
        && WorkTypeLookupId == 0 && CurrentStatusLookupId == 0 && SelectedChangeOrder == null && !(ProjectTags?.Count > 0)
        && EstimatedLaborHours == null && EstimatedLaborCost == null && EstimatedCost == null
        && MarkupDollars == null && MarkupPercent == null && SubmittedPrice == null
        && ChangeLogReasonLookupId == null && ChangeLogImpactLookupId == null && ChangeLogRequestedByLookupId == null
        && (ChangeLogCostCodes == null || ChangeLogCostCodes.All(x => x.EstimatedCost == null));
}
