/*
 * Tests the authorized HTTP client and its base class against the Api double. Each call is
 * expected to send the token held by UserPermissionService at the moment of the call, and replies
 * are read back into DTOs. A non-success reply comes back as a default value rather than an
 * exception. A file reply becomes a file name, a content type and a stream. FileClient reaches the
 * protected file helper of BaseHttpService so it can be called directly.
 */
using System.Net;
using System.Net.Http.Headers;
using MELVATIA.Infrastructure.Dtos;
using MELVATIA.Infrastructure.Dtos.Gateway;
using MELVATIA.Infrastructure.Dtos.Projects;
using MELVATIA.Infrastructure.UserIdentity;
using MELVATIA.Web.Client.Common.Services;
using MELVATIA.Web.Common.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace MELVATIA.Tests.Services;

public class CommonAuthorizedClientTests : ApiTestContext
{
    /// <summary>
    /// The tests rely on the client seeing the token set on this same resolved permission service.
    /// </summary>
    private CommonAuthorizedClient Client => Services.GetRequiredService<CommonAuthorizedClient>();

    private UserPermissionService Permissions => Services.GetRequiredService<UserPermissionService>();

    [Fact]
    public async Task Requests_SendTheCurrentTokenAndReadTheReply()
    {
        var feedback = new List<FeedbackDto>();
        // The handler answers with the number of submissions plus 6, so the first submission gets
        // id 7.
        Api.Routes["POST api/feedback"] = body => { feedback.Add(System.Text.Json.JsonSerializer.Deserialize<FeedbackDto>(body, ApiDouble.Json)!); return ApiDouble.Ok(feedback.Count + 6); };
        Api.Routes["GET api/projects/1/change-logs/101/history"] = _ => ApiDouble.Ok(new[] { new EntityChangeTrackerDto { CreatedByName = "Omar Haddad", Data = "{}" } });

        // The token changes between the two calls. The recorded headers show each request used the
        // token current when it was sent.
        Permissions.Token = "1";
        var id = await Client.SubmitFeedback(new FeedbackDto { Description = "Dark mode" });
        Permissions.Token = "2";
        var history = await Client.GetChangeLogHistory(1, 101);

        Assert.Equal(7, id);
        Assert.Equal("Dark mode", feedback.Single().Description);
        Assert.Equal("Omar Haddad", history.Single().CreatedByName);
        Assert.Equal(new[] { ("POST api/feedback", "Bearer 1"), ("GET api/projects/1/change-logs/101/history", "Bearer 2") },
            Api.Requests.Select(r => (r.Route, r.Auth)));
    }

    [Fact]
    public async Task FailedRequest_GivesTheDefault()
    {
        Permissions.Token = "1";
        // A 500 reply gives null for the header. No POST api/projects route is registered, yet
        // CreateProject still records a request and returns 0.
        Api.Routes["GET api/projects/4/header"] = _ => new HttpResponseMessage(HttpStatusCode.InternalServerError) { Content = new StringContent("boom") };

        Assert.Null(await Client.GetProjectHeader(4));
        Assert.Equal(0, await Client.CreateProject(new ProjectCreateDto { Name = "Depot" }));
        // Index 1 is the create request, which follows the header GET.
        Assert.Equal("POST api/projects", Api.Requests[1].Route);
    }

    [Fact]
    public async Task FileResponse_CarriesNameTypeAndStream()
    {
        // The export reply has neither content type nor disposition, so the defaults "file" and
        // application/octet-stream are expected.
        Api.Routes["GET api/report"] = _ => File([1, 2, 3], "application/pdf", new ContentDispositionHeaderValue("attachment") { FileName = "report.pdf" });
        Api.Routes["GET api/export"] = _ => File([4], null, null);

        var report = await new FileClient(Services).Get("api/report");
        var export = await new FileClient(Services).Get("api/export");

        Assert.Equal(("report.pdf", "application/pdf"), (report.FileName, report.ContentType));
        // Copying the stream into a MemoryStream makes its bytes readable with ToArray.
        Assert.Equal(new byte[] { 1, 2, 3 }, ((MemoryStream)await CopyAsync(report.Stream)).ToArray());
        Assert.Equal(("file", "application/octet-stream"), (export.FileName, export.ContentType));
    }

    private static HttpResponseMessage File(byte[] bytes, string? type, ContentDispositionHeaderValue? disposition)
    {
        var content = new ByteArrayContent(bytes);
        // A null type leaves the Content-Type header unset.
        content.Headers.ContentType = type == null ? null : new MediaTypeHeaderValue(type);
        content.Headers.ContentDisposition = disposition;
        return new HttpResponseMessage(HttpStatusCode.OK) { Content = content };
    }

    private static async Task<Stream> CopyAsync(Stream stream)
    {
        var copy = new MemoryStream();
        await stream.CopyToAsync(copy);
        return copy;
    }

    /// <summary>
    /// Built from the same container services as the real client, so it shares the double's
    /// HttpClient and the current token.
    /// </summary>
    private class FileClient(IServiceProvider services) : BaseHttpService(services.GetRequiredService<HttpClient>(),
        services.GetRequiredService<UserPermissionService>(), services.GetRequiredService<ILogger<BaseHttpService>>())
    {
        public async Task<FileResponseDto> Get(string route)
        {
            // SetupHeaders runs before the request so the authorization header is attached. Data
            // unwraps the helper's result, and the default argument is the value used if the reply
            // fails.
            SetupHeaders();
            return (await GenerateFileResponse(await httpClient.GetAsync(route), default(FileResponseDto))).Data;
        }
    }
}
