using Blazored.Modal;
using Blazored.Toast;
using Bunit;
using MELVATIA.Infrastructure.UserIdentity;
using MELVATIA.Web.Client.Common.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace MELVATIA.Tests.Client;

/// <summary>
/// A bUnit context with the services the library injects, registered as the host app registers them.
/// </summary>
public abstract class ClientTestContext : BunitContext
{
    protected ClientTestContext()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddLogging();
        Services.AddLocalization();
        Services.AddBlazoredModal();
        Services.AddBlazoredToast();
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["CoreUri"] = "http://core/",
            ["PnBUri"] = "http://pnb/",
            ["TPACUri"] = "http://tpac/",
            ["JPACUri"] = "http://jpac/",
        }).Build());
        Services.AddSingleton<UserPermissionService>();
        Services.AddSingleton(new HttpClient { BaseAddress = new Uri("http://api/") });
        Services.AddScoped<CommonAuthorizedClient>();
    }
}
