/*
 * Checks UserClaimBuilder in both directions. Its constructor reads a claims principal into a user
 * model whose UserPolicies flags follow from the role claims. GenerateClaimsServer writes claims
 * that the constructor later reads back, and impersonation is covered too. Principal is shared
 * with PolicyTests. Granted and GrantedOf turn the flags into a sorted list of the true names, so
 * expectations can be written as name lists.
 */
using System.Security.Claims;
using MELVATIA.Common.UserIdentity;
using MELVATIA.Model;
using MELVATIA.Model.UserIdentity;
using MELVATIA.Web.Common.UserIdentity;

namespace MELVATIA.Tests.WebCommon;

public class UserClaimBuilderTests
{
    /// <summary>
    /// A non-empty authentication type makes the identity authenticated, and each role becomes a
    /// ClaimTypes.Role claim.
    /// </summary>
    internal static ClaimsPrincipal Principal(IEnumerable<Claim> claims, params string[] roles) =>
        new(new ClaimsIdentity(claims.Concat(roles.Select(r => new Claim(ClaimTypes.Role, r))), "test"));

    private static string[] Granted(params string[] roles) =>
        GrantedOf(new UserClaimBuilder(Principal([], roles)).UserPolicies);

    /// <summary>
    /// Casts every UserPolicies property value to bool, so this only works while the type holds
    /// nothing but bool properties.
    /// </summary>
    private static string[] GrantedOf(UserPolicies policies) =>
        typeof(UserPolicies).GetProperties().Where(p => (bool)p.GetValue(policies)!).Select(p => p.Name).Order().ToArray();

    [Fact]
    public void Admin_GetsEveryFlagButTheAssignedPnBOnes()
    {
        // The expected list is built from the flag properties themselves, so Admin is expected to
        // get any newly added flag unless it is excluded here.
        var expected = typeof(UserPolicies).GetProperties().Select(p => p.Name)
            .Except(["PnBDashboardChartsAssigned", "PnBReportsViewAssigned"]).Order();

        Assert.Equal(expected, Granted("Admin"));
    }

    /// <summary>
    /// Each role grants its own actions plus the matching view. Project roles also grant proposal
    /// flags. A role name is itself a flag only where it appears in its list, as with
    /// TPACAddEditDelete and the project roles. The plain User role grants nothing.
    /// </summary>
    [Theory]
    [InlineData("CompanyEdit", "CompanyEdit,CompanyView")]
    [InlineData("CompanyView", "CompanyView")]
    [InlineData("ContactAddEditDelete", "ContactAdd,ContactDelete,ContactEdit,ContactView")]
    [InlineData("SubsidiaryAddEditDelete", "SubsidiaryAdd,SubsidiaryDelete,SubsidiaryEdit,SubsidiaryView")]
    [InlineData("DivisionAddEditDelete", "DivisionAdd,DivisionDelete,DivisionEdit,DivisionView")]
    [InlineData("UserAddEditDelete", "UserAdd,UserDelete,UserEdit,UserView")]
    [InlineData("CostCodeAddEditDelete", "CostCodeAdd,CostCodeDelete,CostCodeEdit,CostCodeView")]
    [InlineData("LaborCodeAddEditDelete", "LaborCodeAdd,LaborCodeDelete,LaborCodeEdit,LaborCodeView")]
    [InlineData("WorkTypeAddEditDelete", "WorkTypeAdd,WorkTypeDelete,WorkTypeEdit,WorkTypeView")]
    [InlineData("ChangeLogStatusTypeAddEditDelete", "ChangeLogStatusTypeAdd,ChangeLogStatusTypeDelete,ChangeLogStatusTypeEdit,ChangeLogStatusTypeView")]
    [InlineData("BidLostReasonsAddEditDelete", "BidLostReasonsAdd,BidLostReasonsDelete,BidLostReasonsEdit,BidLostReasonsView")]
    [InlineData("TPACAddEditDelete", "TPACAdd,TPACAddEditDelete,TPACDelete,TPACEdit,TPACView")]
    [InlineData("WBSSetupAddEditDelete", "WBSSetupAdd,WBSSetupDelete,WBSSetupEdit,WBSSetupView")]
    [InlineData("WBSManagementAddEditDelete", "WBSManagementAdd,WBSManagementDelete,WBSManagementEdit,WBSManagementView")]
    [InlineData("ChangeOrdersAddEditDelete", "ChangeOrdersAdd,ChangeOrdersDelete,ChangeOrdersEdit,ChangeOrdersView")]
    [InlineData("PercentCompleteAddEdit", "PercentCompleteAdd,PercentCompleteEdit,PercentCompleteView")]
    [InlineData("AccountingHoursAddEdit", "AccountingHoursAdd,AccountingHoursEdit,AccountingHoursView")]
    [InlineData("SetCompositeRateAdd", "SetCompositeRateAdd,SetCompositeRateView")]
    [InlineData("BulkImportAccountingHoursAdd", "BulkImportAccountingHoursAdd,BulkImportAccountingHoursView")]
    [InlineData("BulkImportCompositeRateAdd", "BulkImportCompositeRateAdd,BulkImportCompositeRateView")]
    [InlineData("ProjectAdd", "ProjectAdd")]
    [InlineData("ProjectsAllAddEditDelete", "ProjectDelete,ProjectEdit,ProjectView,ProjectsAllAddEditDelete,ProjectsAllView,ProposalAdd,ProposalDelete,ProposalEdit,ProposalView")]
    [InlineData("ProjectsAssignedAddEditDelete", "ProjectDelete,ProjectEdit,ProjectView,ProjectsAssignedAddEditDelete,ProjectsAssignedView,ProposalAdd,ProposalDelete,ProposalEdit,ProposalView")]
    [InlineData("ProjectsAllView", "ProjectView,ProjectsAllView,ProposalView")]
    [InlineData("ProjectsAssignedView", "ProjectView,ProjectsAssignedView,ProposalView")]
    [InlineData("PnBDashboardChartsAssigned", "PnBDashboardChartsAssigned")]
    [InlineData("PnBReportsViewAssigned", "PnBReportsViewAssigned")]
    [InlineData("SummarySheetView", "SummarySheetView")]
    [InlineData("JPACLaborCodeProductivityDifferentialChartSubsidiaryDivision", "JPACLaborCodeProductivityDifferentialChartSubsidiaryDivision")]
    [InlineData("User", "")]
    public void Role_GrantsItsFlagsAndTheViewsTheyImply(string role, string flags)
    {
        // RemoveEmptyEntries turns the empty expectation for User into an empty list.
        Assert.Equal(flags.Split(',', StringSplitOptions.RemoveEmptyEntries).Order(), Granted(role));
    }

    [Fact]
    public void NullPrincipal_HasPoliciesButNoRights()
    {
        // A null principal still yields a policies object, with every flag false.
        var model = new UserClaimBuilder(null!);

        Assert.Empty(GrantedOf(model.UserPolicies));
        Assert.False(model.IsAdmin);
    }

    /// <summary>
    /// The company's settings JSON turns the TPAC module on, and its id matches CompanyId.
    /// </summary>
    private static User Ann => new()
    {
        UserId = 7, FirstName = "Ann", LastName = "Lee", CompanyId = 3,
        Company = new Company { Id = 3, Name = "Acme", CompanySettingsData = """{"Modules":{"TPAC":{"IsActive":true}},"ChangeLogCalculationType":1}""" },
    };

    [Fact]
    public void GenerateClaimsServer_IsReadBackByTheConstructor()
    {
        // Three roles: object data at level 5, null data at level 0 and empty-object data at level
        // 1.
        var roles = new List<Role> { new() { Data = "{\"x\":2}", Level = 5 }, new() { Data = null, Level = 0 }, new() { Data = "{}", Level = 1 } };

        var claims = UserClaimBuilder.GenerateClaimsServer(Ann, roles, "127.0.0.1");
        var model = new UserClaimBuilder(Principal(claims.Append(new Claim("email", "ann@example.com")), "Admin"));

        // Exactly one role-data claim is written, and for these roles it carries the level-1
        // role's data.
        Assert.Equal("{}", claims.Single(c => c.Type == UserClaimBuilder.RoleDataClaimType).Value);
        // Without impersonation, UserId reads back as -1 while UserIdOriginal holds the real id.
        // The email comes from the extra claim and the IP address from the argument.
        Assert.Equal((-1, 7, "ann@example.com", "Ann", "Lee", "127.0.0.1"), (model.UserId, model.UserIdOriginal, model.Email, model.FirstName, model.LastName, model.IpAddress));
        Assert.Equal((3, 3, "Acme"), (model.CompanyId, model.CompanyIdOriginal, model.CompanyName));
        Assert.NotNull(model.RoleData);
        // The company settings claim is parsed back into typed settings.
        Assert.True(model.CompanySettingsData!.Modules[MELVATIA.Common.Enums.ModulesEnum.TPAC].IsActive);
        Assert.True(model.IsAdmin);
    }

    [Fact]
    public void GenerateClaimsClient_WithoutCompanyOrRoleData_ReadsBackAsAbsent()
    {
        var user = new User { UserId = 9, FirstName = "Bo", LastName = "Ng" };

        // One role without data, no company and no IP address.
        var model = new UserClaimBuilder(Principal(UserClaimBuilder.GenerateClaimsServer(user, [new Role { Level = 1 }], null)));

        // A missing company reads back as -1 for both ids and "-" for the name, and a missing IP
        // address reads back as an empty string.
        Assert.Equal((9, -1, -1, "-", ""), (model.UserIdOriginal, model.CompanyId, model.CompanyIdOriginal, model.CompanyName, model.IpAddress));
        Assert.Null(model.RoleData);
        Assert.Null(model.CompanySettingsData);
    }

    [Fact]
    public void Impersonation_TakesNameAndCompanyFromTheTarget_KeepsOriginalIds()
    {
        // The target has no company of its own, only an impersonation company.
        var target = new User
        {
            UserId = 20, FirstName = "Cy", LastName = "Ito", CompanyId = null,
            ImpersonateCompany = new Company { Id = 8, Name = "Other", CompanySettingsData = """{"ChangeLogCalculationType":0}""" },
        };

        // Ann impersonates the target and has no roles.
        var model = new UserClaimBuilder(Principal(UserClaimBuilder.GenerateClaimsServer(Ann, [], null, target)));

        // The original ids stay Ann's 7 and 3. The company id, company name and first and last
        // names come from the target and its impersonation company.
        Assert.Equal((7, 3, 8, "Other", "Cy", "Ito"), (model.UserIdOriginal, model.CompanyIdOriginal, model.CompanyId, model.CompanyName, model.FirstName, model.LastName));
        Assert.NotNull(model.CompanySettingsData);
    }

    [Theory]
    [InlineData("given_name", "Ann", ClaimValueTypes.Integer)]
    [InlineData("subOriginal", "seven", ClaimValueTypes.Integer)]
    public void MistypedClaim_Throws(string type, string value, string valueType)
    {
        // A claim marked as integer but holding text makes the constructor throw
        // InvalidCastException, for a name claim and an id claim alike.
        Assert.Throws<InvalidCastException>(() => new UserClaimBuilder(Principal([new Claim(type, value, valueType)])));
    }
}
