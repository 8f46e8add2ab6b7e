/*
 * Audit stamps of a record: when it was created and last updated and by whom, with Display labels
 * for showing them. CreatedDate drops the time part after converting to local time.
 */
using System.ComponentModel.DataAnnotations;

namespace MELVATIA.Infrastructure.Dtos;

public class AuditFieldsDto
{
    [Display(Name = "Created")]
    public DateTimeOffset CreatedDateTime { get; set; }

    [Display(Name = "Created By")]
    public string CreatedByName { get; set; }

    [Display(Name = "Updated")]
    public DateTimeOffset UpdatedDateTime { get; set; }

    [Display(Name = "Updated By")]
    public string UpdatedByName { get; set; }

    /// <summary>
    /// Nullable and without a Display label, unlike the other stamps.
    /// </summary>
    public DateTimeOffset? DeletedDateTime { get; set; }

    /// <summary>
    /// The local date of CreatedDateTime.
    /// </summary>
    [Display(Name = "Created Date")]
    public DateTime CreatedDate => CreatedDateTime.LocalDateTime.Date;
}
