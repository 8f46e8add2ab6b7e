/*
 * Carries a project's expected start date, which may be unset.
 */
namespace MELVATIA.Infrastructure.Dtos.PnB;

public class ProjectDto
{
    public DateTime? ExpectedStartDate { get; set; }
}
