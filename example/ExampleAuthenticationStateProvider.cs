// Stands in for the sign-in service: signs in the user configured under "User" in wwwroot/appsettings.json.
using System.Security.Claims;
using MELVATIA.Common.SerializedObjects;
using MELVATIA.Infrastructure.UserIdentity;
using MELVATIA.Model.UserIdentity;
using MELVATIA.Web.Common;
using MELVATIA.Web.Common.UserIdentity;
using Microsoft.AspNetCore.Components.Authorization;

namespace MELVATIA.Example;

public class ExampleAuthenticationStateProvider : AuthenticationStateProvider
{
    private readonly IConfiguration configuration;
    private readonly UserPermissionService userPermissionService;
    /// <summary>
    /// Starts with an identity that has no authentication type, which counts as signed out until
    /// SignIn replaces it.
    /// </summary>
    private ClaimsPrincipal principal = new(new ClaimsIdentity());

    public ExampleAuthenticationStateProvider(IConfiguration configuration, UserPermissionService userPermissionService)
    {
        this.configuration = configuration;
        this.userPermissionService = userPermissionService;
    }

    /// <summary>
    /// Returns whatever principal is current; it never signs anyone in on its own.
    /// </summary>
    public override Task<AuthenticationState> GetAuthenticationStateAsync() => Task.FromResult(new AuthenticationState(principal));

    public void SignIn()
    {
        var section = configuration.GetSection("User");
        var user = section.Get<User>()!;
        // The configured user must include a Company; its CompanySettings section is stored on it
        // as JSON text, using the TextJsonSerializer defaults.
        user.Company!.CompanySettingsData = TextJsonSerializer.SerializeJson(section.GetSection("CompanySettings").Get<CompanySettingsData>());

        // The builder gets an empty role list and a null third argument; the lines after it add
        // the id, email, display name and configured roles.
        var claims = UserClaimBuilder.GenerateClaimsServer(user, new List<Role>(), null);
        claims.Add(new Claim("sub", $"{user.UserId}", ClaimValueTypes.Integer));
        claims.Add(new Claim("email", section["Email"]!));
        claims.Add(new Claim(ClaimTypes.Name, $"{user.FirstName} {user.LastName}"));
        // Roles must be configured as a string array; if the section is missing, Select receives
        // null and throws.
        claims.AddRange(section.GetSection("Roles").Get<string[]>()!.Select(role => new Claim(ClaimTypes.Role, role)));
        SetUser(new ClaimsPrincipal(new ClaimsIdentity(claims, "example")), $"{user.UserId}");
    }

    public void SignOut() => SetUser(new ClaimsPrincipal(new ClaimsIdentity()), null);

    /// <summary>The API stand-in takes the user id as the bearer token.</summary>
    private void SetUser(ClaimsPrincipal user, string? token)
    {
        principal = user;
        // Permissions are rebuilt from the new principal; on sign-out that principal has no
        // claims.
        userPermissionService.Setup(new UserClaimBuilder(user));
        userPermissionService.Token = token;
        // Raised last, so listeners see the permissions and token already updated.
        NotifyAuthenticationStateChanged(GetAuthenticationStateAsync());
    }
}
