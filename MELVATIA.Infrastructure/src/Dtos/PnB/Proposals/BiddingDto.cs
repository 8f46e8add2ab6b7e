/*
 * Carries a bid due date, labeled for display, which may be unset.
 */
using System.ComponentModel.DataAnnotations;

namespace MELVATIA.Infrastructure.Dtos.PnB.Proposals;

public class BiddingDto
{
    [Display(Name = "Bid Due Date")]
    public DateTime? BidDueDate { get; set; }
}
