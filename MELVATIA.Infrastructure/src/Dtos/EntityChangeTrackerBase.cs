using System.ComponentModel.DataAnnotations;

namespace MELVATIA.Infrastructure.Dtos;

/// <summary>
/// One recorded change of an entity: who, when, and Data, the JSON of the property changes.
/// </summary>
public class EntityChangeTrackerBase
{
    [Display(Name = "Changed By")]
    public string CreatedByName { get; set; }

    [Display(Name = "Date")]
    public DateTimeOffset CreatedDateTime { get; set; }

    [Display(Name = "Changes")]
    public string Data { get; set; }
}
