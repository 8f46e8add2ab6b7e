/*
 * The job roles a user can hold, as listed in UserDto.JobTypeIds.
 */
namespace MELVATIA.Model.Enums;

public enum JobTypeEnum
{
    ProjectManager,
    AssistantProjectManager,
    Estimator,
    AssistantEstimator,
    ProjectCoordinator,
    FieldLeader,
}
