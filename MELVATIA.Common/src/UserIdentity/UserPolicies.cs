/*
 * Holds one boolean per permission, mostly grouped as Add, Edit, Delete and View for each area.
 * Every flag is an auto-property that starts false, so a new instance grants nothing until the
 * flags are set. PoliciesEnum names only some of these flags, mostly View ones. PnBReportsViewAny
 * is met by either of the two PnB report flags, and TPACAddEditDelete is computed from three flags
 * rather than stored.
 */
namespace MELVATIA.Common.UserIdentity;

/// <summary>
/// The permission flags of a user. Each PoliciesEnum policy reads the flag named like it.
/// </summary>
public class UserPolicies
{
    /// <summary>
    /// CompanyAdd and CompanyView are the two company flags named in PoliciesEnum; renaming either
    /// would break the name match with its policy.
    /// </summary>
    public bool CompanyAdd { get; set; }
    public bool CompanyEdit { get; set; }
    public bool CompanyDelete { get; set; }
    public bool CompanyView { get; set; }
    public bool ContactAdd { get; set; }
    public bool ContactEdit { get; set; }
    public bool ContactDelete { get; set; }
    public bool ContactView { get; set; }
    public bool SubsidiaryAdd { get; set; }
    public bool SubsidiaryEdit { get; set; }
    public bool SubsidiaryDelete { get; set; }
    public bool SubsidiaryView { get; set; }
    public bool DivisionAdd { get; set; }
    public bool DivisionEdit { get; set; }
    public bool DivisionDelete { get; set; }
    public bool DivisionView { get; set; }
    public bool UserAdd { get; set; }
    public bool UserEdit { get; set; }
    public bool UserDelete { get; set; }
    public bool UserView { get; set; }
    public bool CostCodeAdd { get; set; }
    public bool CostCodeEdit { get; set; }
    public bool CostCodeDelete { get; set; }
    public bool CostCodeView { get; set; }
    public bool LaborCodeAdd { get; set; }
    public bool LaborCodeEdit { get; set; }
    public bool LaborCodeDelete { get; set; }
    public bool LaborCodeView { get; set; }
    public bool WorkTypeAdd { get; set; }
    public bool WorkTypeEdit { get; set; }
    public bool WorkTypeDelete { get; set; }
    public bool WorkTypeView { get; set; }
    public bool ChangeLogStatusTypeAdd { get; set; }
    public bool ChangeLogStatusTypeEdit { get; set; }
    public bool ChangeLogStatusTypeDelete { get; set; }
    public bool ChangeLogStatusTypeView { get; set; }
    public bool BidLostReasonsAdd { get; set; }
    public bool BidLostReasonsEdit { get; set; }
    public bool BidLostReasonsDelete { get; set; }
    public bool BidLostReasonsView { get; set; }
    /// <summary>
    /// ProjectAdd is the only project flag named in PoliciesEnum.
    /// </summary>
    public bool ProjectAdd { get; set; }
    public bool ProjectEdit { get; set; }
    public bool ProjectDelete { get; set; }
    public bool ProjectView { get; set; }
    /// <summary>
    /// Project, PnB dashboard and PnB report rights also come in All and Assigned pairs.
    /// </summary>
    public bool ProjectsAllAddEditDelete { get; set; }
    public bool ProjectsAllView { get; set; }
    public bool ProjectsAssignedAddEditDelete { get; set; }
    public bool ProjectsAssignedView { get; set; }
    public bool ProposalAdd { get; set; }
    public bool ProposalEdit { get; set; }
    public bool ProposalDelete { get; set; }
    public bool ProposalView { get; set; }
    public bool PnBDashboardChartsAll { get; set; }
    public bool PnBDashboardChartsAssigned { get; set; }
    /// <summary>
    /// PoliciesEnum.PnBReportsViewAny holds when either of these two flags is true.
    /// </summary>
    public bool PnBReportsViewAll { get; set; }
    public bool PnBReportsViewAssigned { get; set; }
    /// <summary>
    /// These three feed the computed TPACAddEditDelete; only TPACView is named in PoliciesEnum.
    /// </summary>
    public bool TPACAdd { get; set; }
    public bool TPACEdit { get; set; }
    public bool TPACDelete { get; set; }
    public bool TPACView { get; set; }
    /// <summary>
    /// Any TPAC change right; no role sets it, so it follows the three flags.
    /// </summary>
    public bool TPACAddEditDelete => TPACAdd || TPACEdit || TPACDelete;
    /// <summary>
    /// Set composite rate and both bulk imports have only Add and View flags.
    /// </summary>
    public bool SetCompositeRateAdd { get; set; }
    public bool SetCompositeRateView { get; set; }
    public bool WBSSetupAdd { get; set; }
    public bool WBSSetupEdit { get; set; }
    public bool WBSSetupDelete { get; set; }
    public bool WBSSetupView { get; set; }
    public bool WBSManagementAdd { get; set; }
    public bool WBSManagementEdit { get; set; }
    public bool WBSManagementDelete { get; set; }
    public bool WBSManagementView { get; set; }
    public bool ChangeOrdersAdd { get; set; }
    public bool ChangeOrdersEdit { get; set; }
    public bool ChangeOrdersDelete { get; set; }
    public bool ChangeOrdersView { get; set; }
    /// <summary>
    /// Percent complete and accounting hours have Add, Edit and View but no Delete flag; summary
    /// sheet has only View.
    /// </summary>
    public bool PercentCompleteAdd { get; set; }
    public bool PercentCompleteEdit { get; set; }
    public bool PercentCompleteView { get; set; }
    public bool AccountingHoursAdd { get; set; }
    public bool AccountingHoursEdit { get; set; }
    public bool AccountingHoursView { get; set; }
    public bool BulkImportAccountingHoursAdd { get; set; }
    public bool BulkImportAccountingHoursView { get; set; }
    public bool BulkImportCompositeRateAdd { get; set; }
    public bool BulkImportCompositeRateView { get; set; }
    public bool SummarySheetView { get; set; }
    /// <summary>
    /// Each JPAC chart has All, SubsidiaryDivision and Assigned flags; only the All ones are named
    /// in PoliciesEnum.
    /// </summary>
    public bool JPACProductivityDifferentialChartAll { get; set; }
    public bool JPACProductivityDifferentialChartSubsidiaryDivision { get; set; }
    public bool JPACProductivityDifferentialChartAssigned { get; set; }
    public bool JPACLaborCodeProductivityDifferentialChartAll { get; set; }
    public bool JPACLaborCodeProductivityDifferentialChartSubsidiaryDivision { get; set; }
    public bool JPACLaborCodeProductivityDifferentialChartAssigned { get; set; }
    /// <summary>
    /// CanImpersonate has no PoliciesEnum member, while SystemAdminsView does.
    /// </summary>
    public bool CanImpersonate { get; set; }
    public bool SystemAdminsView { get; set; }
}
