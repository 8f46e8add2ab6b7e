/*
 * Holds the single point of review ids chosen as the outputs filter; an entry may be null.
 */
using System.ComponentModel.DataAnnotations;

namespace MELVATIA.Infrastructure.Dtos.Outputs;

public class OutputsFilterDto
{
    [Display(Name = "Single Point of Reviews")]
    public IList<int?> SinglePointOfReviewIds { get; set; }
}
