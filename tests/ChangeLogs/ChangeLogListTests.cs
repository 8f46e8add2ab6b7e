/*
 * Renders the project's change-log list inside a form with an authorized user. It checks card
 * sorting, description filtering with its summary and totals, filter reset, and the blank card
 * that grows the list. The list works on dto, which is passed as Dto and whose logs also make up
 * DtoOriginal. The tests read the cards back through Descriptions and inspect dto directly for
 * rows the list adds.
 */
using System.Security.Claims;
using Bunit;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Tests.Shared;
using MELVATIA.Web.Client.Common.ChangeLogs;
using Microsoft.AspNetCore.Components.Web;

namespace MELVATIA.Tests.ChangeLogs;

public class ChangeLogListTests : FormTestContext
{
    private readonly ProjectChangeLogsDto dto = new() { ChangeLogs = ChangeLogData.Logs() };

    public ChangeLogListTests()
    {
        // The user's claims carry company settings as JSON with a calculation type of 0.
        AddAuthorization().SetAuthorized("Ann").SetClaims(new Claim("CompanySettingsData", """{"ChangeLogCalculationType":0}"""));
    }

    private IRenderedComponent<ChangeLogList> RenderList() => RenderInForm<ChangeLogList>(dto, p => p
        .Add(x => x.projectId, 7)
        .Add(x => x.Dto, dto)
        .Add(x => x.DtoOriginal, dto.ChangeLogs.ToDictionary(x => x.ChangeLogId))
        .Add(x => x.ListData, ChangeLogData.ListData()));

    /// <summary>
    /// Reads each card's description input; a card without a value attribute counts as "".
    /// </summary>
    private static string[] Descriptions(IRenderedComponent<ChangeLogList> cut) =>
        cut.FindAll(".condensedCard input[id^='Description']").Select(e => e.GetAttribute("value") ?? "").ToArray();

    [Fact]
    public void Cards_SortByPcoThenByChosenFieldAndToggleOrder()
    {
        var cut = RenderList();
        // Cards come ordered by PCO, P-1 before P-2. Roof drain, which has no PCO, follows them,
        // and the list's blank card is last.
        Assert.Equal(["Extra outlets", "Roof repair", "Roof drain", ""], Descriptions(cut));

        cut.Find("select.form-select").Change("SubmittedPrice");
        // Sorting by submitted price puts the unpriced blank card first, then 250, 500 and 1000.
        Assert.Equal(["", "Roof drain", "Extra outlets", "Roof repair"], Descriptions(cut));

        // The sort button reverses the order, which puts the blank card last.
        cut.Find("button.btn-primary .fa-sort-alpha-down").ParentElement!.Click();
        Assert.Equal(["Roof repair", "Extra outlets", "Roof drain", ""], Descriptions(cut));
    }

    [Fact]
    public void Filter_NarrowsCardsAndShowsSummaryWithFilteredTotals()
    {
        var cut = RenderList();

        // The search box receives both an input and a key-up event before the cards are checked.
        cut.Find("#SearchDescription").Input("roof");
        cut.Find("#SearchDescription").KeyUp(new KeyboardEventArgs());

        Assert.Equal(["Roof repair", "Roof drain"], Descriptions(cut));
        Assert.Contains("Active Filters: Description = roof", cut.Find("[role=alert]").TextContent);
        // The total row sums only the two roof logs. Estimated cost is 800, from Roof repair
        // alone, and submitted price is 1000 + 250 = 1,250.
        var total = Texts(cut, ".financialcard tr.hover td");
        Assert.Equal("Total", total[0]);
        Assert.Equal("$800.00", total[4]);
        Assert.Equal("$1,250.00", total[5]);
    }

    [Fact]
    public void ResetFilters_ShowsEveryCardAgain()
    {
        var cut = RenderList();
        cut.Find("#SearchDescription").Input("roof");
        cut.Find("#SearchDescription").KeyUp(new KeyboardEventArgs());

        // Reset brings back all four cards, including the blank one, and removes both the reset
        // button and the totals card.
        cut.Find("button.resetFilter").Click();

        Assert.Equal(4, Descriptions(cut).Length);
        Assert.Contains("No Filters Selected", cut.Find("[role=alert]").TextContent);
        Assert.Empty(cut.FindAll("button.resetFilter"));
        Assert.Empty(cut.FindAll(".financialcard"));
    }

    [Fact]
    public void EditingTheBlankCard_AddsANewBlankCardAfterIt()
    {
        var cut = RenderList();
        // Leaving the blank card without an edit adds no card.
        cut.FindAll(".condensedCard input[id^='Description']")[3].FocusOut();
        Assert.Equal(4, Descriptions(cut).Length);

        // Once its description is set and focus leaves, the edited card keeps its place. A new
        // blank log is appended to dto for project 7, numbered "tbd" and seeded with one entry per
        // cost code in the list data.
        cut.FindAll(".condensedCard input[id^='Description']")[3].Change("Extra lights");
        cut.FindAll(".condensedCard input[id^='Description']")[3].FocusOut();

        Assert.Equal(["Extra outlets", "Roof repair", "Roof drain", "Extra lights", ""], Descriptions(cut));
        var blank = dto.ChangeLogs.Last();
        Assert.True(blank.IsBlankLine);
        Assert.Equal((7, "tbd", 2), (blank.ProjectId, blank.ChangeLogNumber, blank.ChangeLogCostCodes.Count));
    }
}
