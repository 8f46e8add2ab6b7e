namespace MELVATIA.Infrastructure.Dtos.TPAC;

/// <summary>
/// The choices offered on a project's TPAC settings.
/// </summary>
public class TPACProjectListsDto
{
    public IEnumerable<ScheduleTypeOptionDto>? ScheduleTypes { get; set; }
}
