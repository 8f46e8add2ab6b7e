/*
 * Checks InternalServiceResponseHandler in both directions: reading JSON replies into DTOs,
 * turning failed replies into exceptions with readable messages, and building JSON request bodies.
 * Reply builds responses in memory, so no network call is made.
 */
using System.Net;
using MELVATIA.Infrastructure.Dtos.Users;
using MELVATIA.Web.Common.Services;

namespace MELVATIA.Tests.WebCommon;

public class ServicesTests
{
    private static HttpResponseMessage Reply(HttpStatusCode status, string body) =>
        new(status) { Content = new StringContent(body) };

    [Fact]
    public async Task HandleJsonResponse_ReadsACamelCaseBody()
    {
        // The body uses camelCase names, which must bind to the PascalCase UserDto properties.
        var user = await new InternalServiceResponseHandler().HandleJsonResponse<UserDto>(Reply(HttpStatusCode.OK, """{"userId":3,"firstName":"Ann"}"""));

        Assert.Equal((3, "Ann"), (user!.UserId, user.FirstName));
    }

    /// <summary>
    /// Empty bodies on 400, 409, 403 and 401 give fixed messages. A body on 400, 402 or 404 becomes
    /// the message as it is. A 500 hides its body behind a fixed message.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.BadRequest, "", "Bad data")]
    [InlineData(HttpStatusCode.BadRequest, "Name is required", "Name is required")]
    [InlineData(HttpStatusCode.Conflict, "", "Conflict")]
    [InlineData(HttpStatusCode.Forbidden, "", "Forbidden")]
    [InlineData(HttpStatusCode.Unauthorized, "", "Unauthorized")]
    [InlineData(HttpStatusCode.InternalServerError, "stack trace", "An error occurred loading data.")]
    [InlineData(HttpStatusCode.PaymentRequired, "Licence expired", "Licence expired")]
    [InlineData(HttpStatusCode.NotFound, "No such project", "No such project")]
    public async Task HandleJsonResponse_Failure_ThrowsWithReadableMessage(HttpStatusCode status, string body, string message)
    {
        // The handler throws exactly Exception, which ThrowsAsync requires.
        var ex = await Assert.ThrowsAsync<Exception>(() => new InternalServiceResponseHandler().HandleJsonResponse<UserDto>(Reply(status, body)));

        Assert.Equal(message, ex.Message);
    }

    [Fact]
    public async Task BuildJsonContent_SendsCamelCaseUtf8Json()
    {
        var content = new InternalServiceResponseHandler().BuildJsonContent(new UserDto { UserId = 3, FirstName = "Ann" });

        Assert.Equal("application/json", content.Headers.ContentType!.MediaType);
        Assert.Equal("utf-8", content.Headers.ContentType.CharSet);
        // Property names are written in camelCase, the same form HandleJsonResponse reads back.
        Assert.Contains("\"userId\":3,\"firstName\":\"Ann\"", await content.ReadAsStringAsync());
    }
}
