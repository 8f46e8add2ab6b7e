/*
 * Builds test data for the change-log component tests: status lookups, list lookups, proposals,
 * single change logs and a fixed set of three logs. Each method returns new objects on every call,
 * so a test can change what it gets without touching another test; the two tag DTOs are the only
 * shared instances. The lookup ids and proposal ids line up with the values that Log and Logs
 * store, so filters and selects in the tests resolve to these names.
 */
using MELVATIA.Common.Enums;
using MELVATIA.Common.SerializedObjects;
using MELVATIA.Common.UserIdentity;
using MELVATIA.Infrastructure.Dtos;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Infrastructure.Dtos.Helpers;
using MELVATIA.Infrastructure.Dtos.PnB.Proposals;
using MELVATIA.Infrastructure.Dtos.Projects;

namespace MELVATIA.Tests.ChangeLogs;

/// <summary>A project's change-log lookups and three saved change logs, shared by the change-log tests.</summary>
internal static class ChangeLogData
{
    /// <summary>
    /// Shared by ListData and Logs, so a log's tag and the filter's tag choice are the same object.
    /// </summary>
    public static readonly ProjectTagDto Urgent = new() { TagId = 5, Name = "Urgent" };
    public static readonly ProjectTagDto Roof = new() { TagId = 6, Name = "Roof" };

    /// <summary>
    /// Ids 10, 11 and 12 are the status values the tests pass to Log. Their names differ from the
    /// enum names, so assertions on shown text use Open, Sent and Approved.
    /// </summary>
    public static List<ChangeLogStatusTypeLookupDto> Statuses() =>
    [
        new() { ChangeLogStatusTypeLookupId = 10, ChangeLogStatusTypeId = ChangeLogStatusTypeEnum.Pending, Name = "Open" },
        new() { ChangeLogStatusTypeLookupId = 11, ChangeLogStatusTypeId = ChangeLogStatusTypeEnum.Submitted, Name = "Sent" },
        new() { ChangeLogStatusTypeLookupId = 12, ChangeLogStatusTypeId = ChangeLogStatusTypeEnum.Included, Name = "Approved" },
    ];

    /// <summary>
    /// Calls Statuses twice, so the full lookups and the select options come from separate lists.
    /// The two cost codes here match the count the list tests expect on a new blank log.
    /// </summary>
    public static ChangeLogListDataDto ListData() => new()
    {
        ChangeLogStatusTypeLookups = Statuses(),
        ChangeLogStatusTypeLookupsForSelection = Statuses().Select(x => new SelectOptionDto<int> { Value = x.ChangeLogStatusTypeLookupId, Text = x.Name }).ToList(),
        ProjectTypes = [new() { WorkTypeLookupId = 1, Name = "Electrical" }, new() { WorkTypeLookupId = 2, Name = "Plumbing" }],
        ChangeOrders = [],
        Tags = [Urgent, Roof],
        ChangeLogReasons = [],
        ChangeLogImpacts = [],
        ChangeLogRequestedBys = [],
        CostCodes = [new() { Value = 1, Text = "Material" }, new() { Value = 2, Text = "Equipment" }],
    };

    /// <summary>
    /// Proposal ids 100 and 101 are the ids Logs stores in SelectedProposals, tying Acme to Roof
    /// repair and Bolt to Extra outlets.
    /// </summary>
    public static ProposalListDto Proposals() => new()
    {
        ProposalDtos = [new() { ProposalId = 100, CustomerName = "Acme", CustomerIsActive = true }, new() { ProposalId = 101, CustomerName = "Bolt", CustomerIsActive = true }],
    };

    /// <summary>
    /// The change-log number is derived from the id, so id 3 gives "CL-3". The cost-code and
    /// history lists start empty rather than null.
    /// </summary>
    public static ChangeLogDto Log(int id, string pco, string description, decimal? price, int status, int workType = 1) => new()
    {
        ChangeLogId = id,
        ChangeLogNumber = $"CL-{id}",
        ProposedChangeOrderNumber = pco,
        Description = description,
        SubmittedPrice = price,
        CurrentStatusLookupId = status,
        WorkTypeLookupId = workType,
        ChangeLogCostCodes = [],
        Histories = [],
    };

    /// <summary>Roof repair (P-2, 1000, Sent, Electrical, Acme, Urgent), Extra outlets (P-1, 500, Open, Plumbing, Bolt), Roof drain (no PCO, 250, Approved, Electrical, Roof).</summary>
    public static List<ChangeLogDto> Logs()
    {
        var repair = Log(1, "P-2", "Roof repair", 1000, 11);
        repair.EstimatedCost = 800;
        repair.SelectedProposals = [100];
        repair.ProjectTags = [Urgent];
        var outlets = Log(2, "P-1", "Extra outlets", 500, 10, workType: 2);
        outlets.SelectedProposals = [101];
        // Roof drain gets an empty PCO.
        var drain = Log(3, "", "Roof drain", 250, 12);
        drain.ProjectTags = [Roof];
        return [repair, outlets, drain];
    }

    public static UserClaimModel User(ChangeLogCalculationTypeEnum calculation) =>
        new() { CompanySettingsData = new CompanySettingsData { ChangeLogCalculationType = calculation } };
}
