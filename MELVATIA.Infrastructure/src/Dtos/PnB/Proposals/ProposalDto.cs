/*
 * Holds one proposal's identity, status and two sets of financial figures, the current version and
 * a new one, with the form fields filled in when the new version is accepted. GetChanges subtracts
 * the current figures from the new ones. For example, new LaborHours 120 and current 100 give 20,
 * and a missing new Cost with a current Cost of 50 gives -50.
 */
using System.ComponentModel.DataAnnotations;
using MELVATIA.Common.Enums;
using MELVATIA.Common.SerializedObjects;

namespace MELVATIA.Infrastructure.Dtos.PnB.Proposals;

public class ProposalDto
{
    public int ProposalId { get; set; }
    public string ProposalNumber { get; set; }
    public string CustomerName { get; set; }
    public bool CustomerIsActive { get; set; }
    public ProjectStatusTypeEnum StatusTypeId { get; set; }
    public bool IsPrimaryProposal { get; set; }
    public bool FinancialsHaveChanged { get; set; }
    /// <summary>
    /// Both versions start as empty objects, so GetChanges can read them without a null check
    /// unless a caller assigns null.
    /// </summary>
    public FinancialLineItemData CurrentVersion { get; set; } = new();
    public FinancialLineItemData NewVersion { get; set; } = new();

    [Display(Name = "I have reviewed the changes")]
    public bool ChangesReviewed { get; set; }

    [Display(Name = "Revision Name")]
    public string RevisionName { get; set; }

    [Display(Name = "Bid Due Date")]
    public DateTime? BidDueDate { get; set; }

    /// <summary>
    /// NewVersion minus CurrentVersion, field by field; a missing value counts as 0.
    /// </summary>
    public FinancialLineItemData GetChanges() => new()
    {
        LaborHours = NewVersion.LaborHours.GetValueOrDefault() - CurrentVersion.LaborHours.GetValueOrDefault(),
        LaborCost = NewVersion.LaborCost.GetValueOrDefault() - CurrentVersion.LaborCost.GetValueOrDefault(),
        Cost = NewVersion.Cost.GetValueOrDefault() - CurrentVersion.Cost.GetValueOrDefault(),
        TotalValue = NewVersion.TotalValue.GetValueOrDefault() - CurrentVersion.TotalValue.GetValueOrDefault(),
    };
}
