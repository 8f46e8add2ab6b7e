/*
 * Holds the leads as single users and the other roles as user lists, with helpers that tell
 * whether submitted user ids match what the team already holds.
 */
using System.ComponentModel.DataAnnotations;
using MELVATIA.Infrastructure.Dtos.Users;

namespace MELVATIA.Infrastructure.Dtos.Projects;

/// <summary>
/// The people on a project. The Equals methods compare by UserId; the list ones as sets, with
/// null as empty.
/// </summary>
public class ProjectTeamDto
{
    [Display(Name = "Lead Project Manager")]
    public UserDto? LeadProjectManager { get; set; }

    [Display(Name = "Lead Estimator")]
    public UserDto? LeadEstimator { get; set; }

    [Display(Name = "Field Leader")]
    public UserDto? FieldLeader { get; set; }

    [Display(Name = "Project Managers")]
    public IList<UserDto> ProjectManagers { get; set; }

    [Display(Name = "Estimators")]
    public IList<UserDto> Estimators { get; set; }

    [Display(Name = "Project Coordinators")]
    public IList<UserDto> ProjectCoordinators { get; set; }

    /// <summary>
    /// Also true when both sides are null: with no lead the null-conditional yields null, which
    /// equals a null id; a lead compared with a null id gives false.
    /// </summary>
    public bool LeadProjectManagerEquals(int? userId) => LeadProjectManager?.UserId == userId;

    public bool LeadEstimatorEquals(int? userId) => LeadEstimator?.UserId == userId;

    public bool FieldLeaderEquals(int? userId) => FieldLeader?.UserId == userId;

    public bool ProjectManagersEquals(List<int>? userIds) => SameUsers(ProjectManagers, userIds);

    public bool EstimatorsEquals(List<int>? userIds) => SameUsers(Estimators, userIds);

    public bool ProjectCoordinatorsEquals(List<int>? userIds) => SameUsers(ProjectCoordinators, userIds);

    /// <summary>
    /// Duplicates collapse and order is ignored, so users 3 and 5 match ids [5, 3, 3]; a null user
    /// list and an empty id list also match.
    /// </summary>
    private static bool SameUsers(IList<UserDto>? users, List<int>? userIds) =>
        (users?.Select(x => x.UserId) ?? []).ToHashSet().SetEquals(userIds ?? []);
}
