using MELVATIA.Model.PnB.Enums;

namespace MELVATIA.Infrastructure.Dtos.ProjectActions;

/// <summary>
/// An open alert on a project.
/// </summary>
public class ProjectActionDto
{
    public ProjectActionTypeEnum ProjectActionTypeId { get; set; }
}
