using System.Security.Claims;
using Blazored.Modal;
using Blazored.Toast;
using Bunit;
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.UserIdentity;
using MELVATIA.Model;
using MELVATIA.Model.UserIdentity;
using MELVATIA.Web.Client.Common.Services;
using MELVATIA.Web.Common.UserIdentity;
using MELVATIA.Web.Common.UserIdentity.Policies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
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
        DefaultWaitTimeout = TimeSpan.FromSeconds(5); // the typeahead's debounce runs on a timer; on a busy machine its results can take longer than bUnit's 1 s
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

    /// <summary>
    /// Signs a user in as the example's sign-in stand-in does: claims from GenerateClaimsServer, the
    /// roles, the app's policies, the permission service set up, token = user id.
    /// </summary>
    protected ClaimsPrincipal SignIn(Company? company, params string[] roles)
    {
        var user = new User { UserId = 1, FirstName = "Dana", LastName = "Reyes", CompanyId = company?.Id ?? 0, Company = company };
        var claims = UserClaimBuilder.GenerateClaimsServer(user, new List<Role>(), null);
        claims.Add(new Claim("sub", "1", ClaimValueTypes.Integer));

        var auth = AddAuthorization();
        auth.SetAuthorized("Dana Reyes");
        auth.SetRoles(roles);
        auth.SetClaims(claims.ToArray());
        Services.AddAuthorizationCore(o =>
        {
            foreach (var p in Enum.GetValues<PoliciesEnum>())
                o.AddPolicy(p.ToString(), b => b.Requirements.Add(new PolicyRequired(p)));
        });
        Services.AddSingleton<IAuthorizationPolicyProvider, DefaultAuthorizationPolicyProvider>();
        Services.AddSingleton<IAuthorizationService, DefaultAuthorizationService>();
        Services.AddSingleton<IAuthorizationHandler, PolicyChecker>();

        var principal = Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync().Result.User;
        var permissions = Services.GetRequiredService<UserPermissionService>();
        permissions.Setup(new UserClaimBuilder(principal));
        permissions.Token = "1";
        return principal;
    }
}
