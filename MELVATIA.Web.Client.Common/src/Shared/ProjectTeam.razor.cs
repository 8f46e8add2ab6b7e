/*
 * Backs a Blazor component for a project's team. It receives the current team (Dto), a baseline
 * copy (DtoOriginal), the users who can be picked, a read-only flag and the project status, and
 * keeps no other state. The *HasChanged methods compare each role in Dto with the matching user
 * ids in the baseline. The Search* methods narrow TeamUsers to the job type tied to a role, then
 * by name, and return the result as an already completed task.
 */
using MELVATIA.Common;
using MELVATIA.Common.Constants;
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos.Projects;
using MELVATIA.Infrastructure.Dtos.Users;
using MELVATIA.Model;
using MELVATIA.Model.Enums;
using MELVATIA.Web.Common;
using Microsoft.AspNetCore.Components;

namespace MELVATIA.Web.Client.Common.Shared;

public partial class ProjectTeam : ComponentBase
{
    /// <summary>
    /// The team being edited; the single-person HasChanged checks dereference it without a null
    /// check, while the list checks return false when it is null.
    /// </summary>
    [Parameter]
    public ProjectTeamDto? Dto { get; set; }

    /// <summary>
    /// Baseline team; when it or a role in it is null, the comparison receives a null id or list
    /// instead.
    /// </summary>
    [Parameter]
    public ProjectTeamDto? DtoOriginal { get; set; }

    /// <summary>
    /// Candidate users for every search; each Search method requires this list and every user's
    /// JobTypeIds to be non-null.
    /// </summary>
    [Parameter]
    public List<UserDto>? TeamUsers { get; set; }

    [Parameter]
    public bool IsReadonly { get; set; }

    [Parameter]
    public ProjectStatusTypeEnum? ProjectStatusTypeId { get; set; }

    /// <summary>
    /// Negates the Dto equality helper, so true means the lead project manager differs from the
    /// baseline user id.
    /// </summary>
    private bool LeadProjectManagerHasChanged()
    {
        return !Dto!.LeadProjectManagerEquals(DtoOriginal?.LeadProjectManager?.UserId);
    }

    private bool LeadEstimatorHasChanged()
    {
        return !Dto!.LeadEstimatorEquals(DtoOriginal?.LeadEstimator?.UserId);
    }

    /// <summary>
    /// Projects baseline members to their user ids before comparing; a missing baseline list
    /// becomes null rather than an empty list.
    /// </summary>
    private bool ProjectManagersHasChanged()
    {
        return Dto is not null
            && !Dto.ProjectManagersEquals(DtoOriginal?.ProjectManagers?.Select(x => x.UserId)?.ToList());
    }

    private bool EstimatorsHasChanged()
    {
        return Dto is not null
            && !Dto.EstimatorsEquals(DtoOriginal?.Estimators?.Select(x => x.UserId)?.ToList());
    }

    private bool ProjectCoordinatorsHasChanged()
    {
        return Dto is not null
            && !Dto.ProjectCoordinatorsEquals(DtoOriginal?.ProjectCoordinators?.Select(x => x.UserId)?.ToList());
    }

    private bool FieldLeaderHasChanged()
    {
        return !Dto!.FieldLeaderEquals(DtoOriginal?.FieldLeader?.UserId);
    }

    private Task<IEnumerable<UserDto>> SearchLeadProjectManager(string searchText)
    {
        // Only users holding the ProjectManager job type are offered as lead project manager.
        var result = TeamUsers!.Where(x => x.JobTypeIds!.Contains(JobTypeEnum.ProjectManager)).AsQueryable();

        if (!string.IsNullOrEmpty(searchText))
        {
            // Case-insensitive substring match on either name: "ann" matches first name "Joanne";
            // a null or empty search keeps everyone in the role.
            result = result.Where(w => w.FirstName.Contains(searchText, StringComparison.InvariantCultureIgnoreCase) || w.LastName.Contains(searchText, StringComparison.InvariantCultureIgnoreCase));
        }

        // The query is deferred, so filtering runs when the caller enumerates it, against
        // TeamUsers as it is then.
        return Task.FromResult(result.AsEnumerable());
    }

    private Task<IEnumerable<UserDto>> SearchLeadEstimator(string searchText)
    {
        var result = TeamUsers!.Where(x => x.JobTypeIds!.Contains(JobTypeEnum.Estimator)).AsQueryable();

        if (!string.IsNullOrEmpty(searchText))
        {
            result = result.Where(w => w.FirstName.Contains(searchText, StringComparison.InvariantCultureIgnoreCase) || w.LastName.Contains(searchText, StringComparison.InvariantCultureIgnoreCase));
        }

        return Task.FromResult(result.AsEnumerable());
    }

    private Task<IEnumerable<UserDto>> SearchProjectManagers(string searchText)
    {
        // The ProjectManagers list draws from the AssistantProjectManager job type, not
        // ProjectManager.
        var result = TeamUsers!.Where(x => x.JobTypeIds!.Contains(JobTypeEnum.AssistantProjectManager)).AsQueryable();

        if (!string.IsNullOrEmpty(searchText))
        {
            result = result.Where(w => w.FirstName.Contains(searchText, StringComparison.InvariantCultureIgnoreCase) || w.LastName.Contains(searchText, StringComparison.InvariantCultureIgnoreCase));
        }

        return Task.FromResult(result.AsEnumerable());
    }

    private Task<IEnumerable<UserDto>> SearchEstimators(string searchText)
    {
        // The Estimators list draws from AssistantEstimator users, separate from the lead
        // estimator pool.
        var result = TeamUsers!.Where(x => x.JobTypeIds!.Contains(JobTypeEnum.AssistantEstimator)).AsQueryable();

        if (!string.IsNullOrEmpty(searchText))
        {
            result = result.Where(w => w.FirstName.Contains(searchText, StringComparison.InvariantCultureIgnoreCase) || w.LastName.Contains(searchText, StringComparison.InvariantCultureIgnoreCase));
        }

        return Task.FromResult(result.AsEnumerable());
    }

    private Task<IEnumerable<UserDto>> SearchProjectCoordinators(string searchText)
    {
        var result = TeamUsers!.Where(x => x.JobTypeIds!.Contains(JobTypeEnum.ProjectCoordinator)).AsQueryable();

        if (!string.IsNullOrEmpty(searchText))
        {
            result = result.Where(w => w.FirstName.Contains(searchText, StringComparison.InvariantCultureIgnoreCase) || w.LastName.Contains(searchText, StringComparison.InvariantCultureIgnoreCase));
        }

        return Task.FromResult(result.AsEnumerable());
    }

    private Task<IEnumerable<UserDto>> SearchFieldLeader(string searchText)
    {
        var result = TeamUsers!.Where(x => x.JobTypeIds!.Contains(JobTypeEnum.FieldLeader)).AsQueryable();

        if (!string.IsNullOrEmpty(searchText))
        {
            result = result.Where(w => w.FirstName.Contains(searchText, StringComparison.InvariantCultureIgnoreCase) || w.LastName.Contains(searchText, StringComparison.InvariantCultureIgnoreCase));
        }

        return Task.FromResult(result.AsEnumerable());
    }
}
