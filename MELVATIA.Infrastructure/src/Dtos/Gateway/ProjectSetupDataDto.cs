using MELVATIA.Infrastructure.Dtos.Projects;

namespace MELVATIA.Infrastructure.Dtos.Gateway;

/// <summary>
/// The setup page's data across the modules.
/// </summary>
public class ProjectSetupDataDto
{
    public ProjectSetupDto ProjectSetupDto { get; set; }
    public Dtos.PnB.ProjectDto PnBProjectDto { get; set; }
    public Dtos.TPAC.ProjectDto? TPACProjectDto { get; set; }
    public ProjectTeamDto? ProjectTeamDto { get; set; }
}
