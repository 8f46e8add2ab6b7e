/*
 * Declares a minority participation goal type with no members.
 */
namespace MELVATIA.Infrastructure.Dtos.Projects;

public class ProjectMinorityParticipationGoalDto
{
}
