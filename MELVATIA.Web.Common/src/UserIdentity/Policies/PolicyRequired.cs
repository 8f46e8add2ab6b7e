/*
 * Wraps one permission so the policy handler succeeds a request only when the user holds it.
 */
using Microsoft.AspNetCore.Authorization;
using MELVATIA.Common.Enums;

namespace MELVATIA.Web.Common.UserIdentity.Policies;

public class PolicyRequired : IAuthorizationRequirement {

  public PolicyRequired(PoliciesEnum permission) {
    Permission = permission;
  }

  public PoliciesEnum Permission { get; }

}
