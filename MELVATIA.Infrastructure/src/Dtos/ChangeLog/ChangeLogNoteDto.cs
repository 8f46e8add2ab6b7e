/*
 * A note on a change log. AuditFieldsDto starts as a new instance, so DateTimeAndName can always
 * read its stamps.
 */
namespace MELVATIA.Infrastructure.Dtos.ChangeLog;

public class ChangeLogNoteDto
{
    public int ChangeLogNoteId { get; set; }
    public string Description { get; set; }
    public bool AllowDelete { get; set; }
    public AuditFieldsDto AuditFieldsDto { get; set; } = new();

    public string DateTimeAndName => $"{AuditFieldsDto.CreatedDateTime.ToLocalTime():M/d/yyyy h:mm tt} - {AuditFieldsDto.CreatedByName}";
}
