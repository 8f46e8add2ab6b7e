// Stands in for the MELVATIA back-end's data: an in-memory store, loaded once from the JSON seed file.
using System.Text.Json;
using System.Text.Json.Serialization;
using MELVATIA.Infrastructure.Dtos;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Infrastructure.Dtos.Contacts;
using MELVATIA.Infrastructure.Dtos.Enums;
using MELVATIA.Infrastructure.Dtos.Gateway.ChangeLogs;
using MELVATIA.Infrastructure.Dtos.Projects;
using MELVATIA.Infrastructure.Dtos.TPAC;
using MELVATIA.Infrastructure.Dtos.Users;
using MELVATIA.Web.Common.BusinessLogic;

namespace MELVATIA.Api;

public class ApiStore
{
    public class SeedProject
    {
        public ProjectDashboardDto Project { get; set; }
        public ProjectSetupDto Setup { get; set; }
        public ProjectTeamDto Team { get; set; }
        public ContractReviewPageDto ContractReview { get; set; }
    }

    public FooterDto Footer { get; set; }
    public List<UserDto> Users { get; set; } = new();
    public ChangeLogListDataDto ChangeLogListData { get; set; }
    public TPACProjectListsDto TPACProjectLists { get; set; }
    public List<SeedProject> Projects { get; set; } = new();
    public List<FeedbackDto> Feedback { get; set; } = new();

    private readonly object gate = new();

    public static ApiStore Load(string seedFile)
    {
        var options = new JsonSerializerOptions(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } };
        return JsonSerializer.Deserialize<ApiStore>(File.ReadAllText(seedFile), options)!;
    }

    private SeedProject? Find(int projectId) => Projects.FirstOrDefault(x => x.Project.Id == projectId);

    private string UserName(string token) =>
        Users.FirstOrDefault(x => x.UserId.ToString() == token) is { } user ? $"{user.FirstName} {user.LastName}" : token;

    public ProjectHeaderDto? GetHeader(int projectId, string token)
    {
        lock (gate)
        {
            if (Find(projectId) is not { } p) { return null; }
            var team = new[] { p.Team.LeadProjectManager, p.Team.LeadEstimator, p.Team.FieldLeader }
                .Concat(p.Team.ProjectManagers).Concat(p.Team.Estimators).Concat(p.Team.ProjectCoordinators);
            return new ProjectHeaderDto
            {
                ProjectId = p.Project.Id,
                Name = p.Project.Name,
                RecommendedFieldsComplete = ProjectActionHelpers.AreRecommendedFieldsComplete(p.Setup, p.Team, ProjectSectionEnum.ProjectSetup),
                ProjectActions = p.Project.ProjectActions,
                ProjectStatusTypeId = p.Project.ProjectStatusTypeId,
                Customer = new CustomerDto { Name = p.Project.CustomerName },
                ProjectDates = $"{p.Project.StartDate ?? p.Project.ExpectedStartDate:d} - {p.Project.EndDate ?? p.Project.ExpectedEndDate:d}",
                PrimaryProposalNumber = p.Project.ProposalNumber,
                ProjectNumber = p.Project.ProjectNumber,
                IsAssigned = team.Any(x => x?.UserId.ToString() == token),
            };
        }
    }

    /// <summary>Matches the search text against project name, proposal and project numbers and customer; no text lists all.</summary>
    public List<ProjectDashboardDto> Search(ProjectSearchDto dto)
    {
        bool Has(string? value) => value?.Contains(dto.SearchText, StringComparison.OrdinalIgnoreCase) == true;
        lock (gate)
        {
            return Projects.Select(x => x.Project)
                .Where(x => string.IsNullOrWhiteSpace(dto.SearchText) || Has(x.Name) || Has(x.ProposalNumber) || Has(x.ProjectNumber) || Has(x.CustomerName))
                .ToList();
        }
    }

    public int CreateProject(ProjectCreateDto dto, string token)
    {
        lock (gate)
        {
            var id = Projects.Max(x => x.Project.Id) + 1;
            Projects.Add(new SeedProject
            {
                Project = new ProjectDashboardDto { Id = id, Name = dto.Name, CustomerName = dto.CustomerName, ProjectStatusTypeId = Common.Enums.ProjectStatusTypeEnum.Draft, ProjectActions = new(), AuditFields = new AuditFieldsDto { CreatedDateTime = DateTimeOffset.UtcNow, CreatedByName = UserName(token) } },
                Setup = new ProjectSetupDto { ProjectStatusTypeId = Common.Enums.ProjectStatusTypeEnum.Draft },
                Team = new ProjectTeamDto { ProjectManagers = new List<UserDto>(), Estimators = new List<UserDto>(), ProjectCoordinators = new List<UserDto>() },
                ContractReview = new ContractReviewPageDto { ProjectChangeLogsDto = new ProjectChangeLogsDto { ChangeLogs = new() }, ContractFinancials = new FinancialsDto() },
            });
            return id;
        }
    }

    public ContractReviewPageDto? GetContractReview(int projectId)
    {
        lock (gate)
        {
            if (Find(projectId) is not { } p) { return null; }
            p.ContractReview.ChangeLogListDataDto = ChangeLogListData;
            p.ContractReview.TPACProjectLists = TPACProjectLists;
            return p.ContractReview;
        }
    }

    /// <summary>Stores the reviewed change-log statuses, ReviewAndAgree and the TPAC settings.</summary>
    public ContractReviewPageDto? SaveContractReview(ContractReviewPageDto dto)
    {
        var projectId = dto.ProjectChangeLogsDto.ChangeLogs.FirstOrDefault()?.ProjectId ?? 0;
        lock (gate)
        {
            if (Find(projectId) is not { } p) { return null; }
            foreach (var changeLog in dto.ProjectChangeLogsDto.ChangeLogs)
            {
                if (p.ContractReview.ProjectChangeLogsDto.ChangeLogs.FirstOrDefault(x => x.ChangeLogId == changeLog.ChangeLogId) is { } stored)
                {
                    stored.CurrentStatus = changeLog.CurrentStatus;
                    stored.CurrentStatusLookupId = changeLog.CurrentStatusLookupId;
                }
            }
            p.ContractReview.ReviewAndAgree = dto.ReviewAndAgree;
            p.ContractReview.TPACProjectDto = dto.TPACProjectDto;
        }
        return GetContractReview(projectId);
    }

    public List<EntityChangeTrackerDto>? GetHistory(int projectId, int changeLogId)
    {
        lock (gate)
        {
            return Find(projectId)?.ContractReview.ProjectChangeLogsDto.ChangeLogs.FirstOrDefault(x => x.ChangeLogId == changeLogId) is { } changeLog
                ? changeLog.Histories ?? new()
                : null;
        }
    }

    private ChangeLogNoteDto? FindNote(int id) =>
        Projects.SelectMany(x => x.ContractReview.ProjectChangeLogsDto.ChangeLogs).SelectMany(x => x.Notes ?? new()).FirstOrDefault(x => x.ChangeLogNoteId == id);

    public int? EditNote(int id, string text, string token)
    {
        lock (gate)
        {
            if (FindNote(id) is not { } note) { return null; }
            note.Description = text;
            note.AuditFieldsDto.UpdatedDateTime = DateTimeOffset.UtcNow;
            note.AuditFieldsDto.UpdatedByName = UserName(token);
            return id;
        }
    }

    /// <summary>A soft delete: the note stays, marked deleted in its audit fields.</summary>
    public int? DeleteNote(int id)
    {
        lock (gate)
        {
            if (FindNote(id) is not { } note) { return null; }
            note.AuditFieldsDto.DeletedDateTime = DateTimeOffset.UtcNow;
            return id;
        }
    }

    /// <summary>The feedback's id is its place in the list, counted from 1.</summary>
    public int AddFeedback(FeedbackDto dto)
    {
        lock (gate)
        {
            Feedback.Add(dto);
            return Feedback.Count;
        }
    }
}
