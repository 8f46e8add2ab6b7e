/*
 * Each public method maps to one back-end route. It builds the request, with JSON content for
 * posts and puts, and hands it to Send. Send calls SetupHeaders, sends the request through the
 * injected HttpClient and unwraps the Data that GenerateResponse returns. Routes are relative, so
 * the HttpClient's base address decides the host they go to.
 */
using MELVATIA.Infrastructure.Dtos;
using MELVATIA.Infrastructure.Dtos.Gateway.ChangeLogs;
using MELVATIA.Infrastructure.Dtos.Projects;
using MELVATIA.Infrastructure.UserIdentity;
using MELVATIA.Web.Common.Services;
using Microsoft.Extensions.Logging;

namespace MELVATIA.Web.Client.Common.Services
{
    /// <summary>
    /// Typed back-end client the components inject. Every call sends the user's bearer token; a
    /// failed call yields the default of its type (null or 0).
    /// </summary>
    public class CommonAuthorizedClient : BaseHttpService
    {
        /// <summary>
        /// Static, so every client instance shares it; here it is used only to build JSON request
        /// bodies.
        /// </summary>
        private static readonly BaseServiceResponseHandler json = new BaseServiceResponseHandler();

        public CommonAuthorizedClient(HttpClient httpClient, UserPermissionService userPermissionService, ILogger<BaseHttpService> logger)
            : base(httpClient, userPermissionService, logger)
        {
        }

        public Task<FooterDto> GetFooter() => Send<FooterDto>(HttpMethod.Get, "api/footer");

        public Task<ProjectHeaderDto> GetProjectHeader(int projectId) => Send<ProjectHeaderDto>(HttpMethod.Get, $"api/projects/{projectId}/header");

        public Task<List<ProjectDashboardDto>> SearchProjects(ProjectSearchDto dto) => Send<List<ProjectDashboardDto>>(HttpMethod.Post, "api/projects/search", json.BuildJsonContent(dto));

        public Task<int> CreateProject(ProjectCreateDto dto) => Send<int>(HttpMethod.Post, "api/projects", json.BuildJsonContent(dto));

        public Task<ContractReviewPageDto> GetContractReviewPage(int projectId) => Send<ContractReviewPageDto>(HttpMethod.Get, $"api/projects/{projectId}/contract-review");

        public Task<ContractReviewPageDto> SaveContractReviewPage(ContractReviewPageDto dto) => Send<ContractReviewPageDto>(HttpMethod.Put, "api/contract-review", json.BuildJsonContent(dto));

        public Task<List<EntityChangeTrackerDto>> GetChangeLogHistory(int projectId, int changeLogId) => Send<List<EntityChangeTrackerDto>>(HttpMethod.Get, $"api/projects/{projectId}/change-logs/{changeLogId}/history");

        /// <summary>
        /// The bare note text is the body, passed to BuildJsonContent just as the DTOs are.
        /// </summary>
        public Task<int> EditChangeLogNote(int id, string text) => Send<int>(HttpMethod.Put, $"api/change-log-notes/{id}", json.BuildJsonContent(text));

        /// <summary>Deletes the change-log note with this id.</summary>
        public Task<int> DeleteChangeLogNote(int id) => Send<int>(HttpMethod.Delete, $"api/change-log-notes/{id}");

        public Task<int> SubmitFeedback(FeedbackDto dto) => Send<int>(HttpMethod.Post, "api/feedback", json.BuildJsonContent(dto));

        /// <summary>
        /// Content defaults to null, which the GET and DELETE routes use to send no body.
        /// </summary>
        private async Task<T> Send<T>(HttpMethod method, string route, HttpContent content = null)
        {
            // Runs before every request rather than once, so the headers are set at send time for
            // each call.
            SetupHeaders();
            var response = await httpClient.SendAsync(new HttpRequestMessage(method, route) { Content = content });
            return (await GenerateResponse(response, default(T))).Data;
        }
    }
}
