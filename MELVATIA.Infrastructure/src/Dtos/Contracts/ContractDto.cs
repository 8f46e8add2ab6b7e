/*
 * A project's contract terms. Every field is nullable, so a contract that is not yet filled in can
 * still be held. The Display names supply the field labels, and PostContractStatuses marks the
 * stages where these fields must be filled in.
 */
using System.ComponentModel.DataAnnotations;

namespace MELVATIA.Infrastructure.Dtos.Contracts;

public class ContractDto
{
    [Display(Name = "Awarded Date")]
    public DateTime? AwardedDate { get; set; }

    [Display(Name = "Start Date")]
    public DateTime? StartDate { get; set; }

    [Display(Name = "End Date")]
    public DateTime? EndDate { get; set; }

    [Display(Name = "Retention")]
    public decimal? RetentionPercent { get; set; }

    [Display(Name = "Project Number")]
    public string? ProjectNumber { get; set; }

    [Display(Name = "Contract Type")]
    public int? ContractTypeId { get; set; }

    [Display(Name = "Tax Exempt")]
    public bool? IsTaxExempt { get; set; }
}
