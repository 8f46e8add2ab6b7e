/*
 * A work type's lookup id and the name shown as Work Type.
 */
using System.ComponentModel.DataAnnotations;

namespace MELVATIA.Infrastructure.Dtos;

public class WorkTypeLookupDto
{
    public int WorkTypeLookupId { get; set; }

    [Display(Name = "Work Type")]
    public string Name { get; set; }
}
