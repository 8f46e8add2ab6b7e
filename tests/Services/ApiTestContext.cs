/*
 * Replaces the back end with an in-memory HttpMessageHandler that records each request as its
 * route, Authorization header and body, then answers from Routes keyed by "METHOD path", or 404
 * when no route matches. ApiTestContext registers an HttpClient over that handler after the base
 * client registration, so the later one is resolved, and adds a host environment. Its SignIn signs
 * in a company whose settings contain the JPAC and TPAC modules.
 */
using System.Net;
using System.Text.Json;
using MELVATIA.Common.Enums;
using MELVATIA.Common.SerializedObjects;
using MELVATIA.Model;
using MELVATIA.Tests.Client;
using MELVATIA.Web.Common;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace MELVATIA.Tests.Services;

/// <summary>Back-end double: records each request and answers it from <see cref="Routes"/> ("METHOD path"), else 404.</summary>
public class ApiDouble : HttpMessageHandler
{
    public record Sent(string Route, string? Auth, string Body);

    public List<Sent> Requests { get; } = new();
    public Dictionary<string, Func<string, HttpResponseMessage>> Routes { get; } = new();

    /// <summary>
    /// Web defaults use camelCase names and case-insensitive reading, for values written by Ok.
    /// </summary>
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    public static HttpResponseMessage Ok(object value) => new(HttpStatusCode.OK) { Content = new StringContent(JsonSerializer.Serialize(value, Json)) };

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The body is read before answering, so it is both recorded and passed to the route's
        // function; no content gives "".
        var body = request.Content == null ? "" : await request.Content.ReadAsStringAsync(cancellationToken);
        // AbsolutePath drops any query string, so query parameters never change which route
        // answers.
        var route = $"{request.Method} {request.RequestUri!.AbsolutePath.TrimStart('/')}";
        Requests.Add(new Sent(route, request.Headers.Authorization?.ToString(), body));
        var response = Routes.TryGetValue(route, out var answer) ? answer(body) : new HttpResponseMessage(HttpStatusCode.NotFound);
        // Links each answer, including the 404, back to the request it answers.
        response.RequestMessage = request;
        return response;
    }
}

/// <summary>The client test context with the back end replaced by <see cref="ApiDouble"/>.</summary>
public abstract class ApiTestContext : ClientTestContext
{
    protected readonly ApiDouble Api = new();

    protected ApiTestContext()
    {
        // Registered after the base constructor's client; the last singleton registration is the
        // one resolved, so services get this handler.
        Services.AddSingleton(new HttpClient(Api) { BaseAddress = new Uri("http://api/") });
        Services.AddSingleton<IWebAssemblyHostEnvironment>(new HostEnvironment());
    }

    protected void SignIn(params string[] roles)
    {
        // JPAC and TPAC module entries are present with default settings, and the serialized JSON
        // becomes the company's settings for the base SignIn.
        var settings = new CompanySettingsData { Modules = new() { [ModulesEnum.JPAC] = new(), [ModulesEnum.TPAC] = new() } };
        SignIn(new Company { Id = 1, Name = "Example Builders", CompanySettingsData = TextJsonSerializer.SerializeJson(settings) }, roles);
    }

    private class HostEnvironment : IWebAssemblyHostEnvironment
    {
        public string Environment => "Production";
        public string BaseAddress => "http://app/";
    }
}
