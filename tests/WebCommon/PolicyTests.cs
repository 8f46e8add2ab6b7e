/*
 * Runs the real authorization pipeline over claims principals to check which roles satisfy which
 * named policies. Build registers one policy per PoliciesEnum value, named by the value's string
 * form and requiring a PolicyRequired for that value. It adds PolicyChecker as the handler and
 * UserPermissionService as a scoped service. Both services come from one scope, so a test can
 * prime the permission service before authorizing, and the checker sees that primed state.
 */
using System.Security.Claims;
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.UserIdentity;
using MELVATIA.Web.Common.UserIdentity;
using MELVATIA.Web.Common.UserIdentity.Policies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;

namespace MELVATIA.Tests.WebCommon;

public class PolicyTests
{
    private static (IAuthorizationService Auth, UserPermissionService Permissions) Build()
    {
        // Policy names must equal PoliciesEnum.ToString(), because the tests authorize by that
        // string.
        var services = new ServiceCollection().AddLogging().AddAuthorizationCore(o =>
        {
            foreach (var p in Enum.GetValues<PoliciesEnum>())
                o.AddPolicy(p.ToString(), b => b.Requirements.Add(new PolicyRequired(p)));
        });
        services.AddScoped<UserPermissionService>();
        services.AddScoped<IAuthorizationHandler, PolicyChecker>();
        // Resolving both services from the same scope gives the handler and the test one shared
        // scoped UserPermissionService.
        var scope = services.BuildServiceProvider().CreateScope().ServiceProvider;
        return (scope.GetRequiredService<IAuthorizationService>(), scope.GetRequiredService<UserPermissionService>());
    }

    /// <summary>
    /// An add-edit-delete contact role covers contact viewing, and company editing does not cover
    /// company adding. Either PnB report role meets PnBReportsViewAny, but the dashboard-charts
    /// role does not.
    /// </summary>
    [Theory]
    [InlineData("ContactAddEditDelete", PoliciesEnum.ContactView, true)]
    [InlineData("CompanyEdit", PoliciesEnum.CompanyAdd, false)]
    [InlineData("PnBReportsViewAssigned", PoliciesEnum.PnBReportsViewAny, true)]
    [InlineData("PnBReportsViewAll", PoliciesEnum.PnBReportsViewAny, true)]
    [InlineData("PnBDashboardChartsAll", PoliciesEnum.PnBReportsViewAny, false)]
    public async Task Policy_IsDecidedByTheUsersRoles(string role, PoliciesEnum policy, bool granted)
    {
        var (auth, _) = Build();

        // The principal carries no claims except the single role.
        var result = await auth.AuthorizeAsync(UserClaimBuilderTests.Principal([], role), policy.ToString());

        Assert.Equal(granted, result.Succeeded);
    }

    /// <summary>
    /// A primed service with no email is rebuilt from the principal, whose CompanyView role grants
    /// the policy. One primed with an email is kept as it is, and since it was built from no
    /// principal it grants nothing.
    /// </summary>
    [Theory]
    [InlineData(null, true)]
    [InlineData("ann@example.com", false)]
    public async Task SetUpService_IsRebuiltOnlyWhenItHasNoEmailButThePrincipalHasOne(string? cachedEmail, bool granted)
    {
        var (auth, permissions) = Build();
        // Primes the service with a builder made from no principal, so its own policies grant
        // nothing; only the cached email differs between the cases.
        permissions.Setup(new UserClaimBuilder(null!) { Email = cachedEmail! });
        var user = UserClaimBuilderTests.Principal([new Claim("email", "ann@example.com")], "CompanyView");

        var result = await auth.AuthorizeAsync(user, nameof(PoliciesEnum.CompanyView));

        Assert.Equal(granted, result.Succeeded);
    }
}
