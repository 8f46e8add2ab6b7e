using System.Collections.Generic;
using System.Linq;
using MELVATIA.Infrastructure.Dtos.JPAC;

namespace MELVATIA.Web.Common.BusinessLogic;

#pragma warning disable S3776

/// <summary>
/// Moved this from the base to be shared with PnB and TPAC summary dashboards
/// </summary>
/// <remarks>
/// THIS IS DEPRECATED.
///
/// Please use the values pre-calculated and stored in WBSUpdatePeriod.SummaryData.
/// </remarks>
[System.Obsolete("Use pre-calculated values from WBSUpdatePeriod.SummaryData")]
public static class SummaryDashboardCalculations
{
    public static decimal? GetTaskPercentWorkForLaborCode(IEnumerable<WBSTaskDto> tasks, WBSTaskDto task)
    {
        // Nullable Sum skips null BLHB values and yields 0 rather than null when nothing matches,
        // so this guard mainly stops division by zero.
        var codeTotal = tasks.Where(w => w.CostCodeLookupId == task.CostCodeLookupId).Sum(s => s.BLHB);
        if (codeTotal is null or 0) return null;
        // Returns a fraction, not a percent: a task with 20 of its code's 80 hours gives 0.25. A
        // null task BLHB gives null.
        return task.BLHB / codeTotal;
    }

    /// <summary>
    /// Calculates a total of all tasks based on the passed in labor code
    /// </summary>
    public static decimal GetLaborInitialBLHB(
        IEnumerable<WBSTaskSummaryDto> tasks,
        int codeCodeLookupId)
    {
        return GetLaborInitialBLHB(tasks, new List<int> { codeCodeLookupId });
    }

    /// <summary>
    /// Calculates a total of all tasks based on the passed in labor code
    /// </summary>
    public static decimal GetLaborInitialBLHB(
        IEnumerable<WBSTaskSummaryDto> tasks,
        List<int> codeCodeLookupIds)
    {
        // Tasks with null InitialBLHB add nothing, and no match gives 0. Repeated ids in the list
        // do not count a task twice, because each task is tested once.
        return tasks
                .Where(w => codeCodeLookupIds.Contains(w.CostCodeLookupId))
                .Select(s => s.InitialBLHB)
                .Sum()
            .GetValueOrDefault();
    }

    /// <summary>
    /// Calculates a total of all tasks based on the passed in labor code
    /// </summary>
    public static decimal GetLaborBLHB(
        IEnumerable<WBSTaskSummaryDto> tasks,
        int codeCodeLookupId)
    {
        return GetLaborBLHB(tasks, new List<int> { codeCodeLookupId });
    }

    /// <summary>
    /// Calculates a total of all tasks based on the passed in labor code
    /// </summary>
    public static decimal GetLaborBLHB(
        IEnumerable<WBSTaskSummaryDto> tasks,
        List<int> codeCodeLookupIds)
    {
        return tasks
                .Where(w => codeCodeLookupIds.Contains(w.CostCodeLookupId))
                .Select(s => s.BLHB)
                .Sum()
            .GetValueOrDefault();
    }

    /// <summary>
    /// Gets the total percent for a project of tasks matching the given labor code
    /// </summary>
    public static decimal GetLaborPercentForProject(
        IEnumerable<WBSTaskSummaryDto> tasks,
        int codeCodeLookupId)
    {
        return GetLaborPercentForProject(tasks, new List<int> { codeCodeLookupId });
    }

    /// <summary>
    /// Gets the total percent for a project of tasks matching the given labor code
    /// </summary>
    public static decimal GetLaborPercentForProject(
        IEnumerable<WBSTaskSummaryDto> tasks,
        List<int> codeCodeLookupIds)
    {
        // The denominator covers every task whatever its code, so results across all codes add up
        // to 1. For example, 30 of 120 hours gives 0.25.
        var totalBLHB = tasks.Select(s => s.BLHB).Sum().GetValueOrDefault();
        // Returns 0 when the project has no baseline hours, instead of dividing by zero.
        if (totalBLHB == 0) return 0;
        return tasks
            .Where(w => codeCodeLookupIds.Contains(w.CostCodeLookupId))
            .Select(s => s.BLHB)
            .Sum().GetValueOrDefault() / totalBLHB;
    }

    /// <summary>
    /// Gets the sum of all tasks with the passed in labor code, with regards to percent complete
    /// </summary>
    public static decimal GetLaborObservedPercentComplete(
        IEnumerable<WBSTaskSummaryDto> tasks,
        int codeCodeLookupId)
    {
        return GetLaborObservedPercentComplete(tasks, new List<int> { codeCodeLookupId });
    }

    /// <summary>
    /// Gets the sum of all tasks with the passed in labor code, with regards to percent complete
    /// </summary>
    public static decimal GetLaborObservedPercentComplete(
        IEnumerable<WBSTaskSummaryDto> tasks,
        List<int> codeCodeLookupIds)
    {
        // Each task's completion is weighted by its share of the code's work. For example, 0.5 ×
        // 0.25 + 1.0 × 0.75 = 0.875. A missing share counts as 0, and a null completion drops that
        // task from the sum.
        return tasks
                .Where(w => codeCodeLookupIds.Contains(w.CostCodeLookupId))
                .Select(s => s.CurrentObservedPercentComplete * (s.PercentWorkForLaborCode ?? 0))
                .Sum()
            .GetValueOrDefault();
    }

    public static int GetLaborWBSChangeCount(
        IEnumerable<WBSTaskSummaryDto> tasks,
        int codeCodeLookupId)
    {
        return GetLaborWBSChangeCount(tasks, new List<int> { codeCodeLookupId });
    }

    public static int GetLaborWBSChangeCount(
        IEnumerable<WBSTaskSummaryDto> tasks,
        List<int> codeCodeLookupIds)
    {
        // Enumerable.Sum over int is checked, so a total past int.MaxValue throws
        // OverflowException.
        return tasks
            .Where(w => codeCodeLookupIds.Contains(w.CostCodeLookupId))
            .Sum(s => s.WBSChangeCount);
    }

    public static int GetLaborChangeOrderCount(
        IEnumerable<WBSTaskSummaryDto> tasks,
        int codeCodeLookupId)
    {
        return GetLaborChangeOrderCount(tasks, new List<int> { codeCodeLookupId });
    }

    public static int GetLaborChangeOrderCount(
        IEnumerable<WBSTaskSummaryDto> tasks,
        List<int> codeCodeLookupIds)
    {
        return tasks
            .Where(w => codeCodeLookupIds.Contains(w.CostCodeLookupId))
            .Sum(s => s.ChangeOrderCount);
    }
}
