/*
 * Carries the text SearchProjects posts to find matching projects.
 */
namespace MELVATIA.Infrastructure.Dtos.Projects;

public class ProjectSearchDto
{
    public string SearchText { get; set; }
}
