/*
 * Keeps a total of submitted prices for the change logs passed in, limited to the statuses
 * selected in a status filter. The total is recomputed when parameters are set and whenever the
 * filter selection is read into filter text.
 */
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Web.Client.Common.ChangeLogs.Filters;
using MELVATIA.Web.Client.Common.Helpers;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using SmartishTable;

namespace MELVATIA.Web.Client.Common.ChangeLogs;

public partial class ChangeLogReportList
{
    private Root<IGrouping<int, ChangeLogDto>>? smartishTable;

    [Parameter]
    public List<ChangeLogDto>? list { get; set; }

    [Parameter]
    public List<ChangeLogStatusTypeLookupDto>? StatusTypes { get; set; }

    /// <summary>
    /// Can be null before first render; OnParametersSet guards it with null-conditional access,
    /// then falls back to an unfiltered total.
    /// </summary>
    private ChangeLogStatusLookupGroupFilter? StatusFilters { get; set; }

    private decimal Total { get; set; }

    protected override void OnParametersSet()
    {
        // Recomputed whenever parameters are set, so a list that arrives after the first render
        // is totalled too (under the status selection already made).
        RecalculateTotal(StatusFilters?.Selected?.Count > 0 ? StatusFilters.Selected.Select(s => s!.Value).ToArray() : null);
    }

    private async Task PopulateFilterText()
    {
        List<string> filterText = new();
        IList<int?>? selectedStatuses = StatusFilters!.Selected;
        if (selectedStatuses != null && selectedStatuses.Count > 0)
        {
            int[] selectedIds = StatusFilters!.Selected!.Select(s => s!.Value).ToArray();
            // Joins the names of the selected status types, for example "Status = Open, Closed".
            filterText.Add($"Status = {string.Join(", ", StatusTypes!.Where(x => selectedIds.Contains(x.ChangeLogStatusTypeLookupId)).Select(x => x.Name))}");
            RecalculateTotal(selectedIds);
        }
        else
        {
            RecalculateTotal();
        }
    }

    private void RecalculateTotal(int[]? filteredIds = null)
    {
        // Only positive ChangeLogIds count. Example: ids 0, 5, 7 with prices 10, 20, 30 and filter
        // {2} matching only id 7 gives 30. A null list gives 0.
        Total = filteredIds == null
            ? list?.Where(x => x.ChangeLogId > 0).Sum(x => x.SubmittedPrice) ?? 0
            : list?.Where(x => x.ChangeLogId > 0 && filteredIds.Contains(x.CurrentStatusLookupId)).Sum(x => x.SubmittedPrice) ?? 0;
    }

    [Inject]
    private IJSRuntime JsRuntime { get; set; } = null!;

    [Parameter]
    public string projectNumber { get; set; } = string.Empty;
}
