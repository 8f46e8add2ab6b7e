/*
 * Carries a version change's bid due date, which may be unset.
 */
using System.ComponentModel.DataAnnotations;

namespace MELVATIA.Infrastructure.Dtos.PnB.Proposals;

public class ProposalVersionChangeDto
{
    [Display(Name = "Bid Due Date")]
    public DateTime? BidDueDate { get; set; }
}
