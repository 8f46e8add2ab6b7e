using MELVATIA.Common.Enums;

namespace MELVATIA.Common.Constants;

public static class Statuses
{
    /// <summary>
    /// Not yet under contract: the project is still being bid or its contract is pending. The
    /// lead estimator is required here, and an estimated start date passing here is overdue.
    /// </summary>
    public static readonly ProjectStatusTypeEnum[] PipelineStatuses =
    {
        ProjectStatusTypeEnum.Draft,
        ProjectStatusTypeEnum.Submitted,
        ProjectStatusTypeEnum.PrebackLog,
    };

    /// <summary>
    /// Under contract and not finished. The contract dates are locked here; PrebackLog, where the
    /// contract is entered, is left out.
    /// </summary>
    public static readonly ProjectStatusTypeEnum[] BacklogStatuses =
    {
        ProjectStatusTypeEnum.Awarded,
        ProjectStatusTypeEnum.Active,
    };

    /// <summary>
    /// Pipeline and backlog together: the projects the team is working on, so a lead project
    /// manager is required.
    /// </summary>
    public static readonly ProjectStatusTypeEnum[] PnBStatuses = PipelineStatuses.Concat(BacklogStatuses).ToArray();

    /// <summary>
    /// From the signed contract on, including finished work; the contract fields are required.
    /// </summary>
    public static readonly ProjectStatusTypeEnum[] PostContractStatuses =
    {
        ProjectStatusTypeEnum.Awarded,
        ProjectStatusTypeEnum.Active,
        ProjectStatusTypeEnum.Closeout,
        ProjectStatusTypeEnum.Complete,
    };

    /// <summary>
    /// JPAC tracks contracted work: its menu shows from the signed contract on, so the WBS can be
    /// set up before work starts and the figures stay readable afterwards.
    /// </summary>
    public static readonly ProjectStatusTypeEnum[] JPACStatuses = PostContractStatuses;

    /// <summary>
    /// TPAC is switched on in the contract review, so its reviews exist from the signed contract
    /// on.
    /// </summary>
    public static readonly ProjectStatusTypeEnum[] TPACStatuses = PostContractStatuses;

    /// <summary>
    /// The contract review only decides what is in the contract: Included or still Pending.
    /// </summary>
    public static readonly ChangeLogStatusTypeEnum[] PreContractChangeLogStatuses =
    {
        ChangeLogStatusTypeEnum.Pending,
        ChangeLogStatusTypeEnum.Included,
    };

    /// <summary>
    /// After contract a change is priced and submitted to the customer before it is included.
    /// </summary>
    public static readonly ChangeLogStatusTypeEnum[] PostContractChangeLogStatuses =
    {
        ChangeLogStatusTypeEnum.Pending,
        ChangeLogStatusTypeEnum.Submitted,
        ChangeLogStatusTypeEnum.Included,
    };
}
