using MELVATIA.Common.Enums;
using MELVATIA.Common.UserIdentity;

namespace MELVATIA.Infrastructure.UserIdentity;

/// <summary>
/// The current user's permissions and bearer token, held per user.
/// </summary>
public class UserPermissionService
{
    public bool IsSetup { get; private set; }

    public UserClaimModel UserClaimModel { get; private set; }

    /// <summary>
    /// The bearer token sent with back-end requests.
    /// </summary>
    public string? Token { get; set; }

    public void Setup(UserClaimModel userClaimModel)
    {
        UserClaimModel = userClaimModel;
        IsSetup = true;
    }

    /// <summary>
    /// Reads the UserPolicies flag named like the policy; false until set up.
    /// </summary>
    public bool HasPolicy(PoliciesEnum policy)
    {
        if (!IsSetup) { return false; }
        var policies = UserClaimModel.UserPolicies;
        return policy switch
        {
            PoliciesEnum.PnBReportsViewAny => policies.PnBReportsViewAll || policies.PnBReportsViewAssigned,
            _ => (bool)typeof(UserPolicies).GetProperty(policy.ToString())!.GetValue(policies)!,
        };
    }
}
