/*
 * Checks two calculation helpers and one page extension against hand-built data. Composite-rate
 * lists go through CompositeRatesHelper.SetDeviations, which fills each rate's deviation fields in
 * place, so the tests read those fields back after the call. The WBS task summaries in the shared
 * Summaries field feed the dashboard total and share tests, and labor codes are passed either as
 * one id or as a list. The last test hands AssignWBSChangeTaskIds a page DTO that holds both tasks
 * and changes, then checks the task ids on the changes.
 */
using MELVATIA.Infrastructure.Dtos.CompositeRates;
using MELVATIA.Infrastructure.Dtos.Gateway.JPAC;
using MELVATIA.Infrastructure.Dtos.JPAC;
using MELVATIA.Model.Enums;
using MELVATIA.Model.JPAC.SerializedObjects;
using MELVATIA.Web.Common.BusinessLogic;
using static MELVATIA.Model.Enums.CompositeRateStatusEnum;

#pragma warning disable CS0618

namespace MELVATIA.Tests.WebCommon;

public class BusinessLogicTests
{
    /// <summary>
    /// Builds a rate DTO with only status and rate set, so each test list fits on one short line.
    /// </summary>
    private static CompositeRateDto Rate(CompositeRateStatusEnum status, decimal rate) => new() { Status = status, CompositeRate = rate };

    [Fact]
    public void SetDeviations_MeasuresAgainstTheIECRAndTheLatestRECR()
    {
        // Order matters: the list opens with the IECR base of 100, and each later RECR becomes the
        // base that later RECR deviations are measured from.
        var rates = new List<CompositeRateDto> { Rate(IECR, 100), Rate(RECR, 110), Rate(FRECR, 121), Rate(RECR, 99), Rate(FRECR, 0) };

        CompositeRatesHelper.SetDeviations(rates);

        // IECR deviation is (rate − 100) / 100: 110 gives 0.1, 121 gives 0.21, 99 gives −0.01 and
        // the zero FRECR gives −1. The IECR row itself stays null.
        Assert.Equal(new decimal?[] { null, 0.1m, 0.21m, -0.01m, -1m }, rates.Select(r => r.IECRDeviation));
        // RECR deviation needs an earlier RECR, so the first RECR stays null. The FRECR of 121
        // against 110 gives 0.1 and the RECR of 99 against 110 gives −0.1. The trailing zero FRECR
        // is expected to stay null.
        Assert.Equal(new decimal?[] { null, null, 0.1m, -0.1m, null }, rates.Select(r => r.RECRDeviation));
    }

    [Fact]
    public void SetDeviations_RequiresAnIECRFirst_AndSkipsAZeroBase()
    {
        // A list whose first rate is not an IECR throws a plain Exception; Assert.Throws matches
        // that exact type and not subclasses.
        Assert.Throws<Exception>(() => CompositeRatesHelper.SetDeviations([Rate(RECR, 1)]));

        // A zero IECR and a zero first RECR leave no nonzero base, so no row gets either
        // deviation, not even the RECR of 5.
        var rates = new List<CompositeRateDto> { Rate(IECR, 0), Rate(RECR, 0), Rate(RECR, 5) };
        CompositeRatesHelper.SetDeviations(rates);

        Assert.All(rates, r => Assert.Equal((null, null), (r.IECRDeviation, r.RECRDeviation)));
    }

    /// <summary>
    /// Code 1 has two tasks, one with null hours. Code 2 has one task, and code 3 has one task with
    /// zero BLHB. BLHB over all tasks totals 30 + 90 = 120.
    /// </summary>
    private static readonly List<WBSTaskSummaryDto> Summaries =
    [
        new() { CostCodeLookupId = 1, InitialBLHB = 10, BLHB = 30, CurrentObservedPercentComplete = 0.5m, PercentWorkForLaborCode = 0.25m, WBSChangeCount = 1, ChangeOrderCount = 2 },
        new() { CostCodeLookupId = 1, InitialBLHB = null, BLHB = null, CurrentObservedPercentComplete = 1m, PercentWorkForLaborCode = 0.75m, WBSChangeCount = 3 },
        new() { CostCodeLookupId = 2, InitialBLHB = 5, BLHB = 90, CurrentObservedPercentComplete = null, PercentWorkForLaborCode = 1m, WBSChangeCount = 4, ChangeOrderCount = 1 },
        new() { CostCodeLookupId = 3, BLHB = 0, CurrentObservedPercentComplete = 1m },
    ];

    [Fact]
    public void SummaryDashboard_TotalsTheTasksOfTheLaborCodes()
    {
        // Code 1 sums 10 and a null initial value to 10; null hours add nothing.
        Assert.Equal(10m, SummaryDashboardCalculations.GetLaborInitialBLHB(Summaries, 1));
        // Codes 1 and 2 give 10 + 5 = 15; the repeated 2 is not counted twice.
        Assert.Equal(15m, SummaryDashboardCalculations.GetLaborInitialBLHB(Summaries, [1, 2, 2]));
        Assert.Equal(30m, SummaryDashboardCalculations.GetLaborBLHB(Summaries, 1));
        Assert.Equal(120m, SummaryDashboardCalculations.GetLaborBLHB(Summaries, [1, 2]));
        // A code with no tasks sums to zero rather than throwing.
        Assert.Equal(0m, SummaryDashboardCalculations.GetLaborBLHB(Summaries, 9));
        // Change counts add per task: 1 + 3 = 4 for code 1, and adding code 2's 4 gives 8.
        // Change-order counts give 2 and 2 + 1 = 3, because the unset count on code 1's second
        // task adds nothing.
        Assert.Equal(4, SummaryDashboardCalculations.GetLaborWBSChangeCount(Summaries, 1));
        Assert.Equal(8, SummaryDashboardCalculations.GetLaborWBSChangeCount(Summaries, [1, 2]));
        Assert.Equal(2, SummaryDashboardCalculations.GetLaborChangeOrderCount(Summaries, 1));
        Assert.Equal(3, SummaryDashboardCalculations.GetLaborChangeOrderCount(Summaries, [1, 2]));
    }

    [Fact]
    public void SummaryDashboard_Shares_AreFractionsOfTheTotals_AndZeroOrNullWithoutHours()
    {
        // Share of project hours: code 1's 30 BLHB over the 120 total is 0.25, and codes 1 to 3
        // together give 120 / 120 = 1.
        Assert.Equal(0.25m, SummaryDashboardCalculations.GetLaborPercentForProject(Summaries, 1));
        Assert.Equal(1m, SummaryDashboardCalculations.GetLaborPercentForProject(Summaries, [1, 2, 3]));
        // When the total hours are zero the share is 0, so no division by zero happens.
        Assert.Equal(0m, SummaryDashboardCalculations.GetLaborPercentForProject([Summaries[3]], 3));
        // Observed completion is weighted by each task's share of the code's work: 0.5 × 0.25 + 1
        // × 0.75 = 0.875. Adding code 2, whose observed percent is null, leaves it at 0.875.
        Assert.Equal(0.875m, SummaryDashboardCalculations.GetLaborObservedPercentComplete(Summaries, 1));
        Assert.Equal(0.875m, SummaryDashboardCalculations.GetLaborObservedPercentComplete(Summaries, [1, 2]));
        // Code 3's task is fully complete but has no work share set, so its weighted completion is
        // 0.
        Assert.Equal(0m, SummaryDashboardCalculations.GetLaborObservedPercentComplete(Summaries, 3));

        // Code 1 has tasks of 20 and 60 BLHB and one with none; code 2 has a single zero-hour
        // task.
        var tasks = new List<WBSTaskDto> { new() { CostCodeLookupId = 1, BLHB = 20 }, new() { CostCodeLookupId = 1, BLHB = 60 }, new() { CostCodeLookupId = 1 }, new() { CostCodeLookupId = 2, BLHB = 0 } };
        // 20 over the code's 20 + 60 = 80 BLHB gives 0.25.
        Assert.Equal(0.25m, SummaryDashboardCalculations.GetTaskPercentWorkForLaborCode(tasks, tasks[0]));
        // A task without BLHB and a task whose code totals zero hours both give null, not zero.
        Assert.Null(SummaryDashboardCalculations.GetTaskPercentWorkForLaborCode(tasks, tasks[2]));
        Assert.Null(SummaryDashboardCalculations.GetTaskPercentWorkForLaborCode(tasks, tasks[3]));
    }

    [Fact]
    public void AssignWBSChangeTaskIds_SetsTheTaskIdOfUnassignedMatchingChanges()
    {
        // The first change is unassigned and matches task 7. The second already has id 5 although
        // its number matches task 8. The third matches no task.
        var changes = new List<WBSTaskChange> { new() { WBSTaskNumber = "1.1" }, new() { WBSTaskNumber = "1.2", WBSTaskId = 5 }, new() { WBSTaskNumber = "9" } };
        var page = new WBSPageDto
        {
            Dto = new WBSDto { WBSTasks = [new() { WBSTaskId = 7, WBSTaskNumber = "1.1" }, new() { WBSTaskId = 8, WBSTaskNumber = "1.2" }] },
            ChangeDto = new WBSChangeDto { Data = new WBSChangeData { Changes = changes } },
        };

        page.AssignWBSChangeTaskIds();

        // Only the unassigned matching change gets an id. The existing id 5 is not overwritten
        // with 8, and the unmatched change keeps 0.
        Assert.Equal([7, 5, 0], changes.Select(c => c.WBSTaskId));
    }
}
