using Microsoft.AspNetCore.Authorization;
using System.Security.Claims;
using MELVATIA.Infrastructure.UserIdentity;
using MELVATIA.Common.UserIdentity;
using System.Threading.Tasks;

namespace MELVATIA.Web.Common.UserIdentity.Policies;
public class PolicyChecker : AuthorizationHandler<PolicyRequired> {

  private readonly UserPermissionService userPermissionService;

  public PolicyChecker(UserPermissionService userPermissionService) {
    this.userPermissionService = userPermissionService;
  }

  /// <summary>
  /// The permission service is rebuilt from the request principal when it was never set up. It is
  /// also rebuilt when the principal carries an email claim but the cached model has an empty
  /// Email. The permission is then checked against that model. On failure the handler does not call
  /// Fail, so other handlers can still succeed.
  /// </summary>
  protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, PolicyRequired requirement) {
    // Since we're not setting up the claims in a database and instead are getting them 
    // from the JWT, there may be an app restart before the user calls the "initialization" function 
    // which will set the claims. Need to do it now if that is the case. 
    if (!userPermissionService.IsSetup 
      || context.User.HasClaim(w => w.Type == "email") 
      && userPermissionService.IsSetup && string.IsNullOrEmpty(userPermissionService.UserClaimModel.Email)) {
      userPermissionService.Setup(new UserClaimBuilder(context.User));
    }
    if (userPermissionService.HasPolicy(requirement.Permission)) {
      context.Succeed(requirement);
    }
    return Task.CompletedTask;
  }

}
