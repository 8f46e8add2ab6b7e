using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos.Contacts;
using MELVATIA.Infrastructure.Dtos.ProjectActions;

namespace MELVATIA.Infrastructure.Dtos.Projects;

/// <summary>
/// What the page header shows about the current project.
/// </summary>
public class ProjectHeaderDto
{
    public int ProjectId { get; set; }
    public string Name { get; set; }
    public bool? RecommendedFieldsComplete { get; set; }
    public List<ProjectActionDto> ProjectActions { get; set; }
    public ProjectStatusTypeEnum ProjectStatusTypeId { get; set; }
    public CustomerDto Customer { get; set; }

    /// <summary>
    /// The project's dates as display text.
    /// </summary>
    public string ProjectDates { get; set; }

    public string PrimaryProposalNumber { get; set; }
    public string ProjectNumber { get; set; }

    /// <summary>
    /// Whether the current user is on the project's team.
    /// </summary>
    public bool IsAssigned { get; set; }
}
