/*
 * Renders ChangeLogHistoryList over three change-tracker entries and checks its ordering, name
 * search and date-range filters.
 */
using Bunit;
using MELVATIA.Common.SerializedObjects;
using MELVATIA.Infrastructure.Dtos;
using MELVATIA.Tests.Shared;
using MELVATIA.Web.Client.Common.ChangeLogs;

namespace MELVATIA.Tests.ChangeLogs;

public class ChangeLogHistoryListTests : FormTestContext
{
    /// <summary>
    /// Each entry is dated the 10th of the given 2024 month at noon UTC and records one Description
    /// change.
    /// </summary>
    private static EntityChangeTrackerDto Entry(string by, int month) => new()
    {
        CreatedByName = by,
        CreatedDateTime = new DateTimeOffset(2024, month, 10, 12, 0, 0, TimeSpan.Zero),
        DataObj = new EntityChangeTrackerData { PropertyChanges = [new() { Name = "Description", From = "Old", To = "New" }] },
    };

    /// <summary>
    /// Entries are given out of date order (January, March, February) so that newest-first ordering
    /// shows.
    /// </summary>
    private IRenderedComponent<ChangeLogHistoryList> RenderHistory() =>
        Render<ChangeLogHistoryList>(p => p.Add(x => x.list, [Entry("Ann Lee", 1), Entry("Bob Stone", 3), Entry("Cid Ray", 2)]));

    private static string[] Names(IRenderedComponent<ChangeLogHistoryList> cut) => Texts(cut, "tbody tr.hover td:first-child");

    [Fact]
    public void History_ListsNewestFirstWithEachChange()
    {
        var cut = RenderHistory();

        Assert.Equal(["Bob Stone", "Cid Ray", "Ann Lee"], Names(cut));
        Assert.Contains("Description", cut.Find("tbody tr.hover td:last-child").TextContent);
    }

    [Fact]
    public void NameFilter_KeepsMatchingEntries()
    {
        var cut = RenderHistory();

        // The name search matches "ray" against "Cid Ray" regardless of case.
        cut.Find("input[placeholder='Search...']").Input("ray");

        Assert.Equal(["Cid Ray"], Names(cut));
    }

    /// <summary>
    /// A start date keeps entries on or after it, and an end date keeps entries on or before it.
    /// The February 10 entry stays when both bounds are February 10.
    /// </summary>
    [Theory]
    [InlineData("2024-02-01", "", new[] { "Bob Stone", "Cid Ray" })]
    [InlineData("", "2024-02-01", new[] { "Ann Lee" })]
    [InlineData("2024-02-01", "2024-03-01", new[] { "Cid Ray" })]
    [InlineData("2024-02-10", "2024-02-10", new[] { "Cid Ray" })]
    public void DateFilters_KeepEntriesInTheRange(string start, string end, string[] shown)
    {
        var cut = RenderHistory();

        cut.FindAll("input[type=date]")[0].Change(start);
        cut.FindAll("input[type=date]")[1].Change(end);

        Assert.Equal(shown, Names(cut));
    }
}
