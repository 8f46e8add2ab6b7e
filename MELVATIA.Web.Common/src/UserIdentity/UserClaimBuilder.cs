/*
 * Turns a ClaimsPrincipal into a permission profile and, in the other direction, builds the claim
 * list issued at login. GenerateClaimsClient produces the identity, name and company claims, and
 * GenerateClaimsServer adds IP, role data and company settings to that list. The constructor reads
 * those same claim types back through the private UserClaimString and UserClaimInt helpers and
 * fills the inherited UserClaimModel fields. It then calls SetupPolicies, which ORs role
 * membership into the inherited UserPolicies flags. The claim type constants tie the writing side
 * to the reading side, so renaming one on only one side makes its value read back as empty or -1.
 */
using MELVATIA.Common.SerializedObjects;
using MELVATIA.Common.UserIdentity;
using MELVATIA.Common;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using MELVATIA.Common.Enums;
using System;
using MELVATIA.Model.TPAC;
using MELVATIA.Model;
using MELVATIA.Model.UserIdentity;

namespace MELVATIA.Web.Common.UserIdentity;

/// <summary>
/// Builds the permission profile from a signed-in principal's claims, and also produces the claims
/// issued at login. A null principal leaves every claim-derived field at its default and applies
/// only the base policy setup.
/// </summary>
public class UserClaimBuilder : UserClaimModel {
  /// <summary>
  /// These constants are used both by the static generators and by the constructor. Changing a
  /// value changes both the claim type written and the type looked up, so claims issued under the
  /// old type would then read back as missing.
  /// </summary>
  public const string UserIdClaimType = "UserId";
  public const string EmailClaimType = "Email";
  public const string FirstNameClaimType = "FirstName";
  public const string LastNameClaimType = "LastName";
  public const string CompanyIdClaimType = "CompanyId";
  /// <summary>
  /// The company name travels under the plain type "Name", not under a CompanyName type.
  /// </summary>
  public const string CompanyNameClaimType = "Name";
  public const string CompanySettingsDataClaimType = "CompanySettingsData";
  public const string RoleDataClaimType = "RoleData";
  public const string IPAddressClaimType = "IpAddress";
  /// <summary>
  /// Appended to a claim type to form the type for the caller's own value during impersonation. For
  /// example, CompanyId plus Original gives "CompanyIdOriginal".
  /// </summary>
  public const string OriginalSuffix = "Original";

  /// <summary>
  /// Kept so that SetupPolicies can make its IsInRole checks after the constructor has read the
  /// claims. It is null when the builder was created without a principal.
  /// </summary>
  private readonly ClaimsPrincipal _userPrincipal;

  /// <summary>
  /// Left unset when the principal is null. The claim helpers read it without a check, so they must
  /// run only after the constructor's null guard.
  /// </summary>
  private readonly IEnumerable<Claim> _claims;

  /// <summary>
  /// Missing claims read as "" for strings and -1 for ints, so -1 means "absent" for ids. A claim
  /// present with the wrong type or an unparsable value throws InvalidCastException.
  /// </summary>
  public UserClaimBuilder(ClaimsPrincipal claimsUser) {
    _userPrincipal = claimsUser;
    // Returning here skips every claim read and also the SetupPolicies call below, so each
    // claim-derived property keeps its inherited initial value.
    if (claimsUser == null) { return; }
    _claims = _userPrincipal.Claims;
    // Read through UserClaimInt, so a present but non-numeric sub throws instead of defaulting.
    UserId = UserClaimInt("sub");
    // subOriginal always holds the signed-in user's own id, even while impersonating. sub is not
    // among the claims generated here, so UserId is -1 unless sub comes from elsewhere.
    UserIdOriginal = UserClaimInt("subOriginal");
    // These use the standard OpenID Connect claim names. GenerateClaimsClient writes given_name
    // and family_name but no email claim, so Email is "" unless the principal carries email from
    // another source.
    Email = UserClaimString("email");
    FirstName = UserClaimString("given_name");
    LastName = UserClaimString("family_name");
    // Present only when GenerateClaimsServer was given a non-null IP address, otherwise this reads
    // "".
    IpAddress = UserClaimString(IPAddressClaimType);

    var roleData = UserClaimString(RoleDataClaimType);
    // RoleData is reset explicitly so that a missing or empty RoleData claim leaves it null, not
    // stale.
    RoleData = null;
    // IsNullOrEmpty also covers the "" that UserClaimString returns for a missing claim, so both
    // cases skip deserialization.
    if (!string.IsNullOrEmpty(roleData)) {
      // The claim holds JSON written by GenerateClaimsServer from Role.Data, so its shape must
      // match RoleData.
      RoleData = TextJsonSerializer.DeserializeJson<RoleData>(roleData);
    }
    // Unlike RoleData, this property is not reset first, so a missing or empty claim leaves it at
    // whatever value it held before this line.
    var companySettingsData = UserClaimString(CompanySettingsDataClaimType);
    if (!string.IsNullOrEmpty(companySettingsData)) {
      CompanySettingsData = TextJsonSerializer.DeserializeJson<CompanySettingsData>(companySettingsData);
    }
    // A -1 here can mean either that there was no claim or that the user had no company, because
    // GenerateClaimsClient encodes a missing company as "-1". The two cases look the same to
    // callers.
    CompanyId = UserClaimInt(CompanyIdClaimType);
    // Reads the type "CompanyIdOriginal", which GenerateClaimsClient fills from the signed-in
    // user's CompanyId and not from the impersonated user.
    CompanyIdOriginal = UserClaimInt($"{CompanyIdClaimType}{OriginalSuffix}");
    // A missing claim gives "", while a user without a company gives the "-" written by
    // GenerateClaimsClient.
    CompanyName = UserClaimString(CompanyNameClaimType);

    // IsAdmin must be set before SetupPolicies runs, because every Admin grant below depends on
    // it.
    IsAdmin = _userPrincipal.IsInRole("Admin");
    // IsInRole checks the role claims of the principal's identities. Neither generator in this
    // class adds role claims, so these are false unless the principal carries role claims beyond
    // those built here.
    IsUser = _userPrincipal.IsInRole("User");
    // Called last so that every claim-derived field, not only IsAdmin, is in place if the base
    // method or an override reads it.
    SetupPolicies();
  }

  /// <summary>
  /// Each flag is the OR of Admin, whatever base.SetupPolicies already set, and the matching role.
  /// This can only widen the base grants, never revoke them. Add, Edit or Delete is evaluated
  /// before View because View includes them. For example, a user with only ContactAddEditDelete
  /// gets ContactView too.
  /// </summary>
  protected override void SetupPolicies() {
    base.SetupPolicies();
    // base.SetupPolicies runs first so that a null principal still gets the base defaults.
    if (_userPrincipal == null) { return; }

    // Each group computes its stronger flags before the weaker flag that reads them. Here
    // CompanyEdit is final first, so the CompanyEdit role alone also yields CompanyView.
    UserPolicies.CompanyEdit = IsAdmin ||
                               UserPolicies.CompanyEdit || _userPrincipal.IsInRole("CompanyEdit");
    UserPolicies.CompanyView = IsAdmin || UserPolicies.CompanyView ||
                               UserPolicies.CompanyEdit ||
                               _userPrincipal.IsInRole("CompanyView");

    // All three Contact write flags come from one role, ContactAddEditDelete, so they are granted
    // together. ContactView is then derived from Add and Edit but not from Delete, so a base grant
    // of only ContactDelete does not give ContactView.
    UserPolicies.ContactAdd = IsAdmin || UserPolicies.ContactAdd ||
                              _userPrincipal.IsInRole("ContactAddEditDelete");
    UserPolicies.ContactEdit = IsAdmin || UserPolicies.ContactEdit ||
                               _userPrincipal.IsInRole("ContactAddEditDelete");
    UserPolicies.ContactDelete = IsAdmin || UserPolicies.ContactDelete ||
                                 _userPrincipal.IsInRole("ContactAddEditDelete");
    UserPolicies.ContactView = IsAdmin || UserPolicies.ContactView ||
                               UserPolicies.ContactAdd || UserPolicies.ContactEdit ||
                               _userPrincipal.IsInRole("ContactView");

    // Follows the same pattern as Contact: one role drives all three write flags, and View widens
    // only from Add or Edit.
    UserPolicies.SubsidiaryAdd = IsAdmin || UserPolicies.SubsidiaryAdd ||
                                 _userPrincipal.IsInRole("SubsidiaryAddEditDelete");
    UserPolicies.SubsidiaryEdit = IsAdmin || UserPolicies.SubsidiaryEdit ||
                                  _userPrincipal.IsInRole("SubsidiaryAddEditDelete");
    UserPolicies.SubsidiaryDelete = IsAdmin || UserPolicies.SubsidiaryDelete ||
                                    _userPrincipal.IsInRole("SubsidiaryAddEditDelete");
    UserPolicies.SubsidiaryView = IsAdmin || UserPolicies.SubsidiaryView ||
                                  UserPolicies.SubsidiaryAdd || UserPolicies.SubsidiaryEdit ||
                                  _userPrincipal.IsInRole("SubsidiaryView");

    UserPolicies.DivisionAdd = IsAdmin || UserPolicies.DivisionAdd ||
                               _userPrincipal.IsInRole("DivisionAddEditDelete");
    UserPolicies.DivisionEdit = IsAdmin || UserPolicies.DivisionEdit ||
                                _userPrincipal.IsInRole("DivisionAddEditDelete");
    UserPolicies.DivisionDelete = IsAdmin || UserPolicies.DivisionDelete ||
                                  _userPrincipal.IsInRole("DivisionAddEditDelete");
    UserPolicies.DivisionView = IsAdmin || UserPolicies.DivisionView ||
                                UserPolicies.DivisionAdd || UserPolicies.DivisionEdit ||
                                _userPrincipal.IsInRole("DivisionView");

    UserPolicies.UserAdd = IsAdmin || UserPolicies.UserAdd ||
                           _userPrincipal.IsInRole("UserAddEditDelete");
    UserPolicies.UserEdit = IsAdmin || UserPolicies.UserEdit ||
                            _userPrincipal.IsInRole("UserAddEditDelete");
    UserPolicies.UserDelete = IsAdmin || UserPolicies.UserDelete ||
                              _userPrincipal.IsInRole("UserAddEditDelete");
    UserPolicies.UserView = IsAdmin || UserPolicies.UserView || UserPolicies.UserAdd ||
                            UserPolicies.UserEdit || _userPrincipal.IsInRole("UserView");


    // From CostCode onward, View also includes Delete. So a base grant of only CostCodeDelete does
    // give CostCodeView.
    UserPolicies.CostCodeAdd = IsAdmin || UserPolicies.CostCodeAdd ||
                               _userPrincipal.IsInRole("CostCodeAddEditDelete");
    UserPolicies.CostCodeEdit = IsAdmin || UserPolicies.CostCodeEdit ||
                                _userPrincipal.IsInRole("CostCodeAddEditDelete");
    UserPolicies.CostCodeDelete = IsAdmin || UserPolicies.CostCodeDelete ||
                                  _userPrincipal.IsInRole("CostCodeAddEditDelete");
    UserPolicies.CostCodeView = IsAdmin || UserPolicies.CostCodeView ||
                                UserPolicies.CostCodeAdd || UserPolicies.CostCodeEdit ||
                                UserPolicies.CostCodeDelete || _userPrincipal.IsInRole("CostCodeView");

    UserPolicies.LaborCodeAdd = IsAdmin || UserPolicies.LaborCodeAdd ||
                                _userPrincipal.IsInRole("LaborCodeAddEditDelete");
    UserPolicies.LaborCodeEdit = IsAdmin || UserPolicies.LaborCodeEdit ||
                                 _userPrincipal.IsInRole("LaborCodeAddEditDelete");
    UserPolicies.LaborCodeDelete = IsAdmin || UserPolicies.LaborCodeDelete ||
                                   _userPrincipal.IsInRole("LaborCodeAddEditDelete");
    UserPolicies.LaborCodeView = IsAdmin || UserPolicies.LaborCodeView ||
                                 UserPolicies.LaborCodeAdd || UserPolicies.LaborCodeEdit ||
                                 UserPolicies.LaborCodeDelete || _userPrincipal.IsInRole("LaborCodeView");

    UserPolicies.WorkTypeAdd = IsAdmin || UserPolicies.WorkTypeAdd ||
                               _userPrincipal.IsInRole("WorkTypeAddEditDelete");
    UserPolicies.WorkTypeEdit = IsAdmin || UserPolicies.WorkTypeEdit ||
                                _userPrincipal.IsInRole("WorkTypeAddEditDelete");
    UserPolicies.WorkTypeDelete = IsAdmin || UserPolicies.WorkTypeDelete ||
                                  _userPrincipal.IsInRole("WorkTypeAddEditDelete");
    UserPolicies.WorkTypeView = IsAdmin || UserPolicies.WorkTypeView ||
                                UserPolicies.WorkTypeAdd || UserPolicies.WorkTypeEdit ||
                                UserPolicies.WorkTypeDelete || _userPrincipal.IsInRole("WorkTypeView");

    UserPolicies.ChangeLogStatusTypeAdd = IsAdmin || UserPolicies.ChangeLogStatusTypeAdd ||
                                          _userPrincipal.IsInRole("ChangeLogStatusTypeAddEditDelete");
    UserPolicies.ChangeLogStatusTypeEdit = IsAdmin || UserPolicies.ChangeLogStatusTypeEdit ||
                                           _userPrincipal.IsInRole("ChangeLogStatusTypeAddEditDelete");
    UserPolicies.ChangeLogStatusTypeDelete = IsAdmin || UserPolicies.ChangeLogStatusTypeDelete ||
                                             _userPrincipal.IsInRole("ChangeLogStatusTypeAddEditDelete");
    UserPolicies.ChangeLogStatusTypeView = IsAdmin || UserPolicies.ChangeLogStatusTypeView ||
                                           UserPolicies.ChangeLogStatusTypeAdd ||
                                           UserPolicies.ChangeLogStatusTypeEdit ||
                                           UserPolicies.ChangeLogStatusTypeDelete ||
                                           _userPrincipal.IsInRole("ChangeLogStatusTypeView");


    // Role names are plain strings matched through IsInRole. A name that no role claim carries
    // never matches, and the flag then stays at its base value unless IsAdmin is true.
    UserPolicies.BidLostReasonsAdd = IsAdmin || UserPolicies.BidLostReasonsAdd ||
                                          _userPrincipal.IsInRole("BidLostReasonsAddEditDelete");
    UserPolicies.BidLostReasonsEdit = IsAdmin || UserPolicies.BidLostReasonsEdit ||
                                           _userPrincipal.IsInRole("BidLostReasonsAddEditDelete");
    UserPolicies.BidLostReasonsDelete = IsAdmin || UserPolicies.BidLostReasonsDelete ||
                                             _userPrincipal.IsInRole("BidLostReasonsAddEditDelete");
    UserPolicies.BidLostReasonsView = IsAdmin || UserPolicies.BidLostReasonsView ||
                                           UserPolicies.BidLostReasonsAdd ||
                                           UserPolicies.BidLostReasonsEdit ||
                                           UserPolicies.BidLostReasonsDelete ||
                                           _userPrincipal.IsInRole("BidLostReasonsView");


    // ProjectAdd comes only from Admin, the base or its own role. The ProjectsAll and
    // ProjectsAssigned roles below do not grant it.
    UserPolicies.ProjectAdd = IsAdmin || UserPolicies.ProjectAdd ||
                              _userPrincipal.IsInRole("ProjectAdd");

    // The All and Assigned scopes are independent. ProjectsAllAddEditDelete implies neither
    // ProjectsAssignedAddEditDelete nor ProjectsAssignedView, and each scope's View widens only
    // from its own write flag.
    UserPolicies.ProjectsAllAddEditDelete = IsAdmin || UserPolicies.ProjectsAllAddEditDelete ||
                                            _userPrincipal.IsInRole("ProjectsAllAddEditDelete");
    UserPolicies.ProjectsAllView = IsAdmin || UserPolicies.ProjectsAllView ||
                                   UserPolicies.ProjectsAllAddEditDelete ||
                                   _userPrincipal.IsInRole("ProjectsAllView");
    UserPolicies.ProjectsAssignedAddEditDelete = IsAdmin ||
                                                 UserPolicies.ProjectsAssignedAddEditDelete ||
                                                 _userPrincipal.IsInRole("ProjectsAssignedAddEditDelete");
    UserPolicies.ProjectsAssignedView = IsAdmin || UserPolicies.ProjectsAssignedView ||
                                        UserPolicies.ProjectsAssignedAddEditDelete ||
                                        _userPrincipal.IsInRole("ProjectsAssignedView");

    UserPolicies.PnBDashboardChartsAll = IsAdmin || UserPolicies.PnBDashboardChartsAll ||
                                         _userPrincipal.IsInRole("PnBDashboardChartsAll");
    // Unlike the neighbouring flags, this one and PnBReportsViewAssigned do not include IsAdmin.
    // An admin gets them only through the base or the role itself.
    UserPolicies.PnBDashboardChartsAssigned = UserPolicies.PnBDashboardChartsAssigned ||
                                              _userPrincipal.IsInRole("PnBDashboardChartsAssigned");
    
    // ReportsViewAll does not imply ReportsViewAssigned. As with the dashboard charts, the two
    // flags are computed separately.
    UserPolicies.PnBReportsViewAll = IsAdmin || UserPolicies.PnBReportsViewAll ||
                                     _userPrincipal.IsInRole("PnBReportsViewAll");
    UserPolicies.PnBReportsViewAssigned = UserPolicies.PnBReportsViewAssigned ||
                                          _userPrincipal.IsInRole("PnBReportsViewAssigned");

    UserPolicies.TPACAdd = IsAdmin || UserPolicies.TPACAdd ||
                           _userPrincipal.IsInRole("TPACAddEditDelete");
    UserPolicies.TPACEdit = IsAdmin || UserPolicies.TPACEdit ||
                            _userPrincipal.IsInRole("TPACAddEditDelete");
    UserPolicies.TPACDelete = IsAdmin || UserPolicies.TPACDelete ||
                              _userPrincipal.IsInRole("TPACAddEditDelete");
    UserPolicies.TPACView = IsAdmin || UserPolicies.TPACView || UserPolicies.TPACAdd ||
                            UserPolicies.TPACEdit || UserPolicies.TPACDelete || _userPrincipal.IsInRole("TPACView");

    // SetCompositeRate has only Add and View, and holding the SetCompositeRateAdd role alone
    // yields both.
    UserPolicies.SetCompositeRateAdd = IsAdmin || UserPolicies.SetCompositeRateAdd ||
                                       _userPrincipal.IsInRole("SetCompositeRateAdd");
    UserPolicies.SetCompositeRateView = IsAdmin || UserPolicies.SetCompositeRateView ||
                                        UserPolicies.SetCompositeRateAdd ||
                                        _userPrincipal.IsInRole("SetCompositeRateView");

    // WBSSetup and WBSManagement are separate groups with their own roles, and neither one grants
    // the other.
    UserPolicies.WBSSetupAdd = IsAdmin || UserPolicies.WBSSetupAdd ||
                               _userPrincipal.IsInRole("WBSSetupAddEditDelete");
    UserPolicies.WBSSetupEdit = IsAdmin || UserPolicies.WBSSetupEdit ||
                                _userPrincipal.IsInRole("WBSSetupAddEditDelete");
    UserPolicies.WBSSetupDelete = IsAdmin || UserPolicies.WBSSetupDelete ||
                                  _userPrincipal.IsInRole("WBSSetupAddEditDelete");
    UserPolicies.WBSSetupView = IsAdmin || UserPolicies.WBSSetupView ||
                                UserPolicies.WBSSetupAdd || UserPolicies.WBSSetupEdit ||
                                UserPolicies.WBSSetupDelete || _userPrincipal.IsInRole("WBSSetupView");

    UserPolicies.WBSManagementAdd = IsAdmin || UserPolicies.WBSManagementAdd ||
                                    _userPrincipal.IsInRole("WBSManagementAddEditDelete");
    UserPolicies.WBSManagementEdit = IsAdmin || UserPolicies.WBSManagementEdit ||
                                     _userPrincipal.IsInRole("WBSManagementAddEditDelete");
    UserPolicies.WBSManagementDelete = IsAdmin || UserPolicies.WBSManagementDelete ||
                                       _userPrincipal.IsInRole("WBSManagementAddEditDelete");
    UserPolicies.WBSManagementView = IsAdmin || UserPolicies.WBSManagementView ||
                                     UserPolicies.WBSManagementAdd || UserPolicies.WBSManagementEdit ||
                                     UserPolicies.WBSManagementDelete ||
                                     _userPrincipal.IsInRole("WBSManagementView");

    UserPolicies.ChangeOrdersAdd = IsAdmin || UserPolicies.ChangeOrdersAdd ||
                                   _userPrincipal.IsInRole("ChangeOrdersAddEditDelete");
    UserPolicies.ChangeOrdersEdit = IsAdmin || UserPolicies.ChangeOrdersEdit ||
                                    _userPrincipal.IsInRole("ChangeOrdersAddEditDelete");
    UserPolicies.ChangeOrdersDelete = IsAdmin || UserPolicies.ChangeOrdersDelete ||
                                      _userPrincipal.IsInRole("ChangeOrdersAddEditDelete");
    UserPolicies.ChangeOrdersView = IsAdmin || UserPolicies.ChangeOrdersView ||
                                    UserPolicies.ChangeOrdersAdd || UserPolicies.ChangeOrdersEdit ||
                                    UserPolicies.ChangeOrdersDelete || _userPrincipal.IsInRole("ChangeOrdersView");

    // PercentComplete has no Delete flag here, and its write role is named AddEdit rather than
    // AddEditDelete. AccountingHours below follows the same shape.
    UserPolicies.PercentCompleteAdd =
      IsAdmin || UserPolicies.PercentCompleteAdd || _userPrincipal.IsInRole("PercentCompleteAddEdit");
    UserPolicies.PercentCompleteEdit =
      IsAdmin || UserPolicies.PercentCompleteEdit || _userPrincipal.IsInRole("PercentCompleteAddEdit");
    UserPolicies.PercentCompleteView = IsAdmin || UserPolicies.PercentCompleteView || UserPolicies.PercentCompleteAdd ||
                                       UserPolicies.PercentCompleteEdit || _userPrincipal.IsInRole("PercentCompleteView");

    UserPolicies.AccountingHoursAdd =
      IsAdmin || UserPolicies.AccountingHoursAdd || _userPrincipal.IsInRole("AccountingHoursAddEdit");
    UserPolicies.AccountingHoursEdit =
      IsAdmin || UserPolicies.AccountingHoursEdit || _userPrincipal.IsInRole("AccountingHoursAddEdit");
    UserPolicies.AccountingHoursView = IsAdmin || UserPolicies.AccountingHoursView || UserPolicies.AccountingHoursAdd ||
                                       UserPolicies.AccountingHoursEdit ||
                                       _userPrincipal.IsInRole("AccountingHoursView");

    // Add implies View here too, so the BulkImportAccountingHoursAdd role alone gives both flags.
    UserPolicies.BulkImportAccountingHoursAdd = IsAdmin || UserPolicies.BulkImportAccountingHoursAdd ||
                                                _userPrincipal.IsInRole("BulkImportAccountingHoursAdd");
    UserPolicies.BulkImportAccountingHoursView = IsAdmin || UserPolicies.BulkImportAccountingHoursView ||
                                                 UserPolicies.BulkImportAccountingHoursAdd ||
                                                 _userPrincipal.IsInRole("BulkImportAccountingHoursView");

    UserPolicies.BulkImportCompositeRateAdd = IsAdmin || UserPolicies.BulkImportCompositeRateAdd ||
                                              _userPrincipal.IsInRole("BulkImportCompositeRateAdd");
    UserPolicies.BulkImportCompositeRateView = IsAdmin || UserPolicies.BulkImportCompositeRateView ||
                                               UserPolicies.BulkImportCompositeRateAdd ||
                                               _userPrincipal.IsInRole("BulkImportCompositeRateView");

    // SummarySheetView has no write flag to derive from, so it is set only by Admin, the base or
    // its own role.
    UserPolicies.SummarySheetView = IsAdmin || UserPolicies.SummarySheetView ||
                                    _userPrincipal.IsInRole("SummarySheetView");

    // The three JPAC chart scopes are set independently. The All role implies neither
    // SubsidiaryDivision nor Assigned, and no View flag is derived from any of them.
    UserPolicies.JPACProductivityDifferentialChartAll = IsAdmin ||
                                                        UserPolicies.JPACProductivityDifferentialChartAll ||
                                                        _userPrincipal.IsInRole("JPACProductivityDifferentialChartAll");

    UserPolicies.JPACProductivityDifferentialChartSubsidiaryDivision = IsAdmin ||
                                                                       UserPolicies.JPACProductivityDifferentialChartSubsidiaryDivision ||
                                                                       _userPrincipal.IsInRole("JPACProductivityDifferentialChartSubsidiaryDivision");

    UserPolicies.JPACProductivityDifferentialChartAssigned = IsAdmin ||
                                                             UserPolicies.JPACProductivityDifferentialChartAssigned ||
                                                             _userPrincipal.IsInRole("JPACProductivityDifferentialChartAssigned");

    UserPolicies.JPACLaborCodeProductivityDifferentialChartAll = IsAdmin ||
                                                                 UserPolicies.JPACLaborCodeProductivityDifferentialChartAll ||
                                                                 _userPrincipal.IsInRole("JPACLaborCodeProductivityDifferentialChartAll");

    UserPolicies.JPACLaborCodeProductivityDifferentialChartSubsidiaryDivision = IsAdmin ||
                                                                                UserPolicies
                                                                                  .JPACLaborCodeProductivityDifferentialChartSubsidiaryDivision ||
                                                                                _userPrincipal.IsInRole("JPACLaborCodeProductivityDifferentialChartSubsidiaryDivision");

    UserPolicies.JPACLaborCodeProductivityDifferentialChartAssigned = IsAdmin ||
                                                                      UserPolicies.JPACLaborCodeProductivityDifferentialChartAssigned ||
                                                                      _userPrincipal.IsInRole("JPACLaborCodeProductivityDifferentialChartAssigned");
    
    
    // Must come after the ProjectsAll and ProjectsAssigned flags are final. Edit and Delete are
    // derived here, not from roles, so any earlier value they had is overwritten.
    UserPolicies.ProjectDelete = UserPolicies.ProjectEdit = UserPolicies.ProjectsAllAddEditDelete || UserPolicies.ProjectsAssignedAddEditDelete;
    // ProjectView is assigned outright, not ORed with its earlier value, so a base-set ProjectView
    // without any of these four flags becomes false. Admins still get it because each of the four
    // flags includes IsAdmin. For example, a user with only the ProjectsAssignedView role ends
    // with ProjectView true and with ProjectEdit and ProjectDelete false.
    UserPolicies.ProjectView = UserPolicies.ProjectsAllAddEditDelete || UserPolicies.ProjectsAllView || UserPolicies.ProjectsAssignedAddEditDelete || UserPolicies.ProjectsAssignedView;

    
    // Proposal rights mirror Project rights, so this must follow the Project lines. ProposalAdd
    // follows ProjectEdit, not ProjectAdd.
    UserPolicies.ProposalView = UserPolicies.ProjectView;
    // The chained assignment evaluates from the right, so ProposalAdd, ProposalDelete and
    // ProposalEdit all receive the same ProjectEdit value, replacing any earlier value.
    UserPolicies.ProposalEdit = UserPolicies.ProposalDelete = UserPolicies.ProposalAdd = UserPolicies.ProjectEdit;

    // These four rights have no role of their own and are granted only to admins.
    if (IsAdmin) {
      // For a non-admin these four keep whatever base.SetupPolicies left in them, since nothing
      // here sets them to false.
      UserPolicies.CompanyAdd = true;
      UserPolicies.CompanyDelete = true;
      UserPolicies.CanImpersonate = true;
      UserPolicies.SystemAdminsView = true;
    }
  }

  /// <summary>
  /// Adds IP, RoleData and CompanySettingsData claims on top of GenerateClaimsClient. When
  /// impersonating, the name, company and settings come from the impersonated user, while the
  /// original ids stay the caller's.
  /// </summary>
  public static List<Claim> GenerateClaimsServer(User user, IList<Role> roles, string? ipAddress,
    User? userToImpersonate = null) {

    // Without a user to impersonate this falls back to the caller, so the company and settings
    // below then come from the caller's own records.
    var idToImpersonate = userToImpersonate ?? user;
    // The user's own Company takes precedence. ImpersonateCompany is used only when Company is
    // null.
    var companyToImpersonate = idToImpersonate.Company ?? idToImpersonate.ImpersonateCompany;
    // Takes the role with data that has the lowest Level, and only that role's Data becomes the
    // RoleData claim. With no such role, no RoleData claim is added, and RoleData reads back as
    // null.
    var lastRole = roles.Where(w => w.Data != null).OrderBy(o => o.Level).FirstOrDefault();
    // GenerateClaimsClient repeats the same user and company fallback by itself, so the base
    // claims and the settings claim added below describe the same user.
    var claims = GenerateClaimsClient(user, userToImpersonate);

    // A null address adds no claim, and the constructor then reads IpAddress as "".
    if (ipAddress != null) {
      claims.Add(new Claim(IPAddressClaimType, ipAddress, ClaimValueTypes.String));
    }
    // For example, roles at Level 3 and Level 1 that both carry Data give the Level 1 role's Data.
    // Among equal Levels the earliest in the list wins, since OrderBy keeps input order for ties.
    // Only one role's Data is written; it is never a merge.
    if (lastRole != null && lastRole.Data != null) {
      claims.Add(new Claim(RoleDataClaimType, lastRole.Data, ClaimValueTypes.String));
    }
    // Written as a string claim because UserClaimString throws on any other ValueType.
    if (companyToImpersonate?.CompanySettingsData != null) {
      // The interpolation writes the ToString text of CompanySettingsData. The constructor feeds
      // that text to DeserializeJson<CompanySettingsData>, so it has to be JSON in that shape.
      claims.Add(new Claim(CompanySettingsDataClaimType, $"{companyToImpersonate.CompanySettingsData}", ClaimValueTypes.String));
    }

    // The list holds the six client claims first, then up to three more in the order IP, RoleData,
    // CompanySettingsData.
    return claims;
  }

  /// <summary>
  /// A missing company is encoded as Id -1 and Name "-", which matches the -1 that UserClaimInt
  /// uses for absent ints. The Integer-typed claims are read back through int parsing only, so
  /// their ValueType is not checked.
  /// </summary>
  public static List<Claim> GenerateClaimsClient(User user, User? userToImpersonate = null) {
    // For example, take user 5 of company 2 impersonating user 9 of company 7. The claims become
    // subOriginal "5", CompanyId "7" and CompanyIdOriginal "2", with the names taken from user 9.
    var idToImpersonate = userToImpersonate ?? user;
    var companyToImpersonate = idToImpersonate.Company ?? idToImpersonate.ImpersonateCompany;
    // The Claim constructor throws ArgumentNullException for a null value, so a null FirstName or
    // LastName makes this throw. The other values are interpolated strings and so are never null.
    return new List<Claim> {
      new("subOriginal", $"{user.UserId}", ClaimValueTypes.Integer),
      new("given_name", idToImpersonate.FirstName, ClaimValueTypes.String),
      new("family_name", idToImpersonate.LastName, ClaimValueTypes.String),
      new(CompanyIdClaimType, $"{companyToImpersonate?.Id ?? -1}", ClaimValueTypes.Integer),
      new($"{CompanyIdClaimType}{OriginalSuffix}", $"{user.CompanyId ?? -1}", ClaimValueTypes.Integer),
      new(CompanyNameClaimType, $"{companyToImpersonate?.Name ?? "-"}", ClaimValueTypes.String)
    };
  }

  /// <summary>
  /// Takes the first claim of the given type, so later duplicates are ignored. A missing claim
  /// gives "", and a ValueType other than String throws even when the text itself is usable.
  /// </summary>
  private string UserClaimString(string claimToFind) {
    var claim = _claims.FirstOrDefault(w => w.Type == claimToFind);
    if (claim == null) { return ""; }
    if (claim.ValueType != ClaimValueTypes.String) {
      throw new InvalidCastException($"User claim '{claimToFind}' is not of type String.");
    }
    return claim.Value;
  }
  /// <summary>
  /// For example, "42" returns 42 and a missing claim returns -1, but a present claim of "-1" also
  /// returns -1. "3000000000" overflows int, fails TryParse and throws InvalidCastException.
  /// </summary>
  private int UserClaimInt(string claimToFind) {
    var claim = _claims.FirstOrDefault(w => w.Type == claimToFind);
    if (claim == null) { return -1; }
    // Only the value is checked, not the ValueType, so a string-typed claim holding digits is
    // accepted.
    if (!int.TryParse(claim.Value, out _)) {
      throw new InvalidCastException($"User claim '{claimToFind}' is not of type int.");
    }
    // Parses a second time after the check. TryParse and Parse here use the same default style and
    // culture, so this cannot fail once the check has passed.
    return int.Parse(claim.Value);
  }
  /// <summary>
  /// A missing claim gives false. The ValueType must be ClaimValueTypes.Boolean, and bool.Parse
  /// then accepts "true" or "false" in any letter case and throws FormatException on other text.
  /// </summary>
  private bool UserClaimBoolean(string claimToFind) {
    var claim = _claims.FirstOrDefault(w => w.Type == claimToFind);
    if (claim == null) { return false; }
    if (claim.ValueType != ClaimValueTypes.Boolean) {
      throw new InvalidCastException($"User claim '{claimToFind}' is not of type boolean.");
    }
    return bool.Parse(claim.Value);
  }
}
