/*
 * Renders ChangeLogReportList with the status lookups and checks how it groups logs by status and
 * subtotals their submitted prices. It also checks that the total covers either all groups or only
 * the selected ones, including when the list changes after the first render.
 */
using Bunit;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Tests.Shared;
using MELVATIA.Web.Client.Common.ChangeLogs;

namespace MELVATIA.Tests.ChangeLogs;

public class ChangeLogReportListTests : FormTestContext
{
    /// <summary>
    /// Logs 1 to 4 are saved. The log with id 0 is left out of the report, so its 999 never reaches
    /// a total.
    /// </summary>
    private static List<ChangeLogDto> Report() =>
    [
        ChangeLogData.Log(1, "P-1", "Roof repair", 1000, 11),
        ChangeLogData.Log(2, "P-2", "Extra outlets", 500, 10),
        ChangeLogData.Log(3, "P-3", "Roof drain", 250, 11),
        ChangeLogData.Log(4, "P-4", "Unpriced", null, 10),
        ChangeLogData.Log(0, "", "Not saved yet", 999, 10),
    ];

    private IRenderedComponent<ChangeLogReportList> RenderReport(List<ChangeLogDto>? list) =>
        Render<ChangeLogReportList>(p => p.Add(x => x.list, list).Add(x => x.StatusTypes, ChangeLogData.Statuses()));

    [Fact]
    public void Report_GroupsSavedChangeLogsByStatusWithSubtotalsAndTotal()
    {
        var cut = RenderReport(Report());

        // Sent holds 1000 + 250 = 1,250, and Open holds 500 plus the unpriced log, which is still
        // 500. Together they make 1,750.
        Assert.Equal(["Sent", "Open"], Texts(cut, ".ChangeOrderNumber"));
        Assert.Equal(["Roof repair", "Roof drain", "Extra outlets", "Unpriced"], Texts(cut, "td.changelog-description-wrap"));
        Assert.Equal(["Subtotal: $1,250.00", "Subtotal: $500.00"], Texts(cut, "td[colspan]"));
        Assert.Equal("Total: $1,750.00", cut.Find(".card-title").TextContent.Trim());
    }

    [Fact]
    public void ListArrivingAfterFirstRender_IsTotalled()
    {
        // A null list shows the busy indicator until a list arrives with a later render.
        var cut = RenderReport(null);
        Assert.NotEmpty(cut.FindAll(".busy-indicator"));

        cut.Render(p => p.Add(x => x.list, Report()));

        Assert.Equal("Total: $1,750.00", cut.Find(".card-title").TextContent.Trim());
    }

    [Fact]
    public void StatusSelection_ShowsOnlyThoseGroupsAndTotalsThem()
    {
        var cut = RenderReport(Report());

        // Selecting Open limits the groups and the total to that status. A later list that adds an
        // Open log of 100 raises the total to 600. Removing the selection totals every group
        // again: 1,750 + 100 = 1,850.
        Pick(cut, "Open");

        Assert.Equal(["Open"], Texts(cut, ".ChangeOrderNumber"));
        Assert.Equal("Total: $500.00", cut.Find(".card-title").TextContent.Trim());

        cut.Render(p => p.Add(x => x.list, [.. Report(), ChangeLogData.Log(5, "P-5", "Late extra", 100, 10)]));
        Assert.Equal("Total: $600.00", cut.Find(".card-title").TextContent.Trim());

        cut.Find(".blazored-typeahead__remove").Click();
        Assert.Equal("Total: $1,850.00", cut.Find(".card-title").TextContent.Trim());
    }
}
