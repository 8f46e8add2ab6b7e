/*
 * A null schedule id means none is chosen; the contract review validator rejects that while
 * UseTPAC is true.
 */
using System.ComponentModel.DataAnnotations;

namespace MELVATIA.Infrastructure.Dtos.TPAC;

/// <summary>
/// A project's TPAC settings.
/// </summary>
public class ProjectDto
{
    [Display(Name = "Use TPAC")]
    public bool UseTPAC { get; set; }

    [Display(Name = "Review Schedule")]
    public int? SinglePointOfReviewScheduleTypeLookupId { get; set; }
}
