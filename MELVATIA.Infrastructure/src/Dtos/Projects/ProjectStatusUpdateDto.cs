/*
 * Carries the status a project is to be moved to.
 */
using MELVATIA.Common.Enums;

namespace MELVATIA.Infrastructure.Dtos.Projects;

public class ProjectStatusUpdateDto
{
    public ProjectStatusTypeEnum ProjectStatusTypeId { get; set; }
}
