namespace MELVATIA.Common.Enums;

/// <summary>
/// The policies the pages name, each read from the UserPolicies flag named like it, plus composites.
/// </summary>
public enum PoliciesEnum
{
    CompanyAdd,
    CompanyView,
    ContactView,
    SubsidiaryView,
    DivisionView,
    UserView,
    CostCodeView,
    LaborCodeView,
    WorkTypeView,
    ChangeLogStatusTypeView,
    BidLostReasonsView,
    ProjectAdd,
    TPACView,
    JPACProductivityDifferentialChartAll,
    JPACLaborCodeProductivityDifferentialChartAll,
    SystemAdminsView,
    /// <summary>
    /// PnBReportsViewAll or PnBReportsViewAssigned.
    /// </summary>
    PnBReportsViewAny,
}
