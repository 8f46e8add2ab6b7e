/*
 * Holds the signed-in user's identity, company settings and policy flags. UserPermissionService
 * keeps one and answers policy checks from its UserPolicies.
 */
using MELVATIA.Common.SerializedObjects;

namespace MELVATIA.Common.UserIdentity;

/// <summary>
/// The signed-in user's identity and permissions.
/// </summary>
public class UserClaimModel
{
    public UserClaimModel()
    {
        // SetupPolicies is virtual, so a derived override runs here, before the derived
        // constructor's body has run.
        SetupPolicies();
    }

    public int UserId { get; set; }
    public int UserIdOriginal { get; set; }
    public string Email { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string IpAddress { get; set; }
    public RoleData? RoleData { get; set; }
    public CompanySettingsData? CompanySettingsData { get; set; }
    public int CompanyId { get; set; }
    public int CompanyIdOriginal { get; set; }
    public string CompanyName { get; set; }
    public bool IsAdmin { get; set; }
    public bool IsUser { get; set; }
    /// <summary>
    /// HasPolicy reads a bool here by reflection, using the PoliciesEnum member's name.
    /// </summary>
    public UserPolicies UserPolicies { get; set; }

    /// <summary>
    /// Starts from no rights; derived classes grant on top.
    /// </summary>
    protected virtual void SetupPolicies()
    {
        UserPolicies = new UserPolicies();
    }
}
