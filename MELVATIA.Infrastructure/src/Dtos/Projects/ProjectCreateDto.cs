namespace MELVATIA.Infrastructure.Dtos.Projects;

public class ProjectCreateDto
{
}
