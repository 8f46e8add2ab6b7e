/*
 * Covers the logo strip, the property change tracker, the chart components and the table pager.
 * The base context puts JSInterop in loose mode, so chart script calls need no setup and are
 * recorded in JSInterop.Invocations, where the tests check each call's identifier and arguments.
 * The pager tests render a SmartishTable Root<int> over the numbers 1 to n, with a Pagination
 * whose child content is SmartishTablePager, then read the "x - y of n" range text and the
 * disabled buttons after each click or change. Change builds the serialized change record that the
 * tracker component displays.
 */
using System.Text.Json;
using Bunit;
using MELVATIA.Infrastructure.Dtos.Charts;
using MELVATIA.Infrastructure.Dtos.Outputs;
using MELVATIA.Web.Client.Common.Charts;
using MELVATIA.Web.Client.Common.Enums;
using MELVATIA.Web.Client.Common.Helpers.Logos;
using MELVATIA.Web.Client.Common.SmartishTableHelpers;
using Microsoft.AspNetCore.Components;
using SmartishTable;
using SmartishTable.Paging;
using Tracker = MELVATIA.Web.Client.Common.EntityChangeTracking.PropertyChangeTracker;

namespace MELVATIA.Tests.Client;

public class HelpersTests : ClientTestContext
{
    /// <summary>
    /// Each case lists the expected titles in an order that differs from the order the flags are
    /// combined, so the strip must draw its logos in its own fixed order; null draws none.
    /// </summary>
    [Theory]
    [InlineData(LogosEnum.TPAC | LogosEnum.MELVATIA, LogoSizeEnum.LineItem, "MELVATIA,TPAC")]
    [InlineData(LogosEnum.ChangeLog | LogosEnum.JPAC, LogoSizeEnum.Default, "Change Log,JPAC")]
    [InlineData(null, LogoSizeEnum.Default, "")]
    public void ShowLogos_DrawsTheChosenLogosInFixedOrder(LogosEnum? logos, LogoSizeEnum size, string sources)
    {
        var cut = Render<ShowLogos>(p => p.Add(c => c.Logos, logos).Add(c => c.LogoSize, size));

        var imgs = cut.FindAll("img");
        // RemoveEmptyEntries makes the empty case expect no images, and every title reads "Sourced
        // from " plus the logo's name.
        Assert.Equal(sources.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => "Sourced from " + s), imgs.Select(i => i.GetAttribute("title")));
        // The logo-line-item class must appear on every image with LineItem size and on none
        // otherwise.
        Assert.All(imgs, i => Assert.Equal(size == LogoSizeEnum.LineItem, i.ClassList.Contains("logo-line-item")));
    }

    /// <summary>
    /// From and To are JSON text; "4" under "Labor Hours" shows "4 hrs", "1234.5" under "Markup
    /// Percent" shows "1,234.5%", and the JSON string "\"Open\"" shows without quotes.
    /// </summary>
    [Theory]
    [InlineData("Labor Hours", "4", "5.5", "4 hrs", "5.5 hrs")]
    [InlineData("Markup Percent", "1234.5", "10", "1,234.5%", "10%")]
    [InlineData("Status", "\"Open\"", "\"Closed\"", "Open", "Closed")]
    [InlineData("Status", null, "\"Closed\"", null, "Closed")]
    [InlineData("Status", "\"Open\"", null, "Open", null)]
    public void PropertyChangeTracker_StrikesTheOldValueBesideTheNew(string name, string? from, string? to, string? struck, string? shown)
    {
        // Tracker is the component alias, while Change builds the data object of the same class
        // name from the other namespace.
        var cut = Render<Tracker>(p => p.Add(c => c.Dto, Change(name, from, to)));

        Assert.StartsWith(name + ":", cut.Markup);
        Assert.Equal(struck, cut.FindAll("s").SingleOrDefault()?.TextContent);
        Assert.Equal(shown, cut.FindAll("span").SingleOrDefault()?.TextContent);
        // The arrow appears only when both an old and a new value are shown.
        Assert.Equal(struck != null && shown != null, cut.FindAll(".fa-arrow-right").Count == 1);
    }

    [Fact]
    public void PropertyChangeTracker_NumbersWithinACentShowNothing()
    {
        // 4.004 and 4.009 differ by 0.005, below one cent, so nothing renders; re-rendering with 4
        // and 5 must then show both values.
        var cut = Render<Tracker>(p => p.Add(c => c.Dto, Change("Cost", "4.004", "4.009")));

        Assert.Equal("", cut.Markup.Trim());

        cut.Render(p => p.Add(c => c.Dto, Change("Cost", "4", "5")));
        Assert.Equal(("4", "5"), (cut.Find("s").TextContent, cut.Find("span").TextContent));
    }

    /// <summary>
    /// A null side stays null instead of becoming a JSON null element, which is how the theory's
    /// missing-value cases are built.
    /// </summary>
    private static MELVATIA.Common.SerializedObjects.PropertyChangeTracker Change(string name, string? from, string? to) => new()
    {
        Name = name,
        From = from == null ? null : JsonDocument.Parse(from).RootElement,
        To = to == null ? null : JsonDocument.Parse(to).RootElement,
    };

    /// <summary>
    /// Shared instances, so Assert.Same can prove the chart passes this very object to its script.
    /// </summary>
    private static readonly List<DonutChartDto> Slices = new() { new() { Category = "a", Value = 60 }, new() { Category = "b", Value = 40 } };
    private static readonly LineChartsDto<DateTime> Lines = new() { Categories = { new DateTime(2024, 1, 1) }, Series = { ["Cost"] = new() { 5m } } };

    [Theory]
    [InlineData("setupDonutChart")]
    [InlineData("setupProgressDonutChart")]
    [InlineData("setupLineChart")]
    public void Chart_CallsItsScriptWithItsElementAndData(string function)
    {
        // The element is found by an id starting with the ChartId "d", and the first script
        // argument must equal that element's full id.
        var id = RenderChart(function, true);

        // Assert.Single requires exactly one script call for one render with data.
        var call = Assert.Single(JSInterop.Invocations);
        Assert.Equal(function, call.Identifier);
        Assert.Equal(id, call.Arguments[0]);
        Assert.Same(function == "setupLineChart" ? Lines : Slices, call.Arguments[1]);
    }

    [Theory]
    [InlineData("setupDonutChart")]
    [InlineData("setupProgressDonutChart")]
    [InlineData("setupLineChart")]
    public void Chart_WithoutDataCallsNothing(string function)
    {
        // With null Data no script call at all may be made.
        RenderChart(function, false);

        Assert.Empty(JSInterop.Invocations);
    }

    [Fact]
    public void LineChart_RedrawsWhenItsDataChanges()
    {
        var cut = Render<Line>(p => p.Add(c => c.ChartId, "d").Add(c => c.Data, Lines));
        var next = new LineChartsDto<DateTime>();

        // Re-rendering the same line chart with a new data object must call the script a second
        // time, passing the new object last.
        cut.Render(p => p.Add(c => c.Data, next));

        Assert.Same(next, JSInterop.Invocations.Last().Arguments[1]);
        Assert.Equal(2, JSInterop.Invocations.Count(i => i.Identifier == "setupLineChart"));
    }

    /// <summary>
    /// The default arm covers setupLineChart; the returned id is what the script call's first
    /// argument is compared against.
    /// </summary>
    private string? RenderChart(string function, bool withData) => function switch
    {
        "setupDonutChart" => Render<Donut>(p => p.Add(c => c.ChartId, "d").Add(c => c.Data, withData ? Slices : null)).Find("[id^=d]").Id,
        "setupProgressDonutChart" => Render<ProgressDonut>(p => p.Add(c => c.ChartId, "d").Add(c => c.Data, withData ? Slices : null)).Find("[id^=d]").Id,
        _ => Render<Line>(p => p.Add(c => c.ChartId, "d").Add(c => c.Data, withData ? Lines : null)).Find("[id^=d]").Id,
    };

    /// <summary>
    /// Rows are the numbers 1 to rows, and showAll is passed straight to PageSizeShowAllOption.
    /// </summary>
    private IRenderedComponent<Root<int>> Table(int rows, bool showAll = true) =>
        Render<Root<int>>(p => p.Add(r => r.Items, Enumerable.Range(1, rows).ToList()).Add(r => r.ChildContent, (RenderFragment)(b =>
        {
            b.OpenComponent<Pagination>(0);
            b.AddAttribute(1, "ChildContent", (RenderFragment<Paginator>)(pager => inner =>
            {
                inner.OpenComponent<SmartishTablePager>(0);
                inner.AddAttribute(1, "Paginator", pager);
                inner.AddAttribute(2, "PageSizeShowAllOption", showAll);
                inner.CloseComponent();
            }));
            b.CloseComponent();
        })));

    /// <summary>
    /// The last .col-md-auto holds the range text, e.g. "1 - 10 of 25".
    /// </summary>
    private static string Range(IRenderedComponent<Root<int>> cut) => cut.Find(".col-md-auto:last-child").TextContent.Trim();

    /// <summary>
    /// Names each disabled button by its aria-label, falling back to its text when it has none.
    /// </summary>
    private static string[] Disabled(IRenderedComponent<Root<int>> cut) =>
        cut.FindAll("li.disabled button").Select(b => b.GetAttribute("aria-label") ?? b.TextContent).ToArray();

    [Fact]
    public void Pager_PagesThroughTheRows()
    {
        // 25 rows at the starting size of 10 make 3 pages, so the last button reads "Last (3)" and
        // page one disables First and Previous.
        var cut = Table(25);
        Assert.Equal("1 - 10 of 25", Range(cut));
        Assert.Equal(new[] { "First", "Previous" }, Disabled(cut));
        Assert.Equal("Last (3)", cut.FindAll("button.page-link").Last().TextContent);

        cut.Find("button[aria-label=Next]").Click();
        Assert.Equal("11 - 20 of 25", Range(cut));
        Assert.Empty(Disabled(cut));

        // The last page shows 21 - 25 and disables Next and Last instead.
        cut.FindAll("button.page-link").Last().Click();
        Assert.Equal("21 - 25 of 25", Range(cut));
        Assert.Equal(new[] { "Next", "Last (3)" }, Disabled(cut));

        // Previous and then First must return to page one.
        cut.Find("button[aria-label=Previous]").Click();
        cut.FindAll("button.page-link").First().Click();
        Assert.Equal("1 - 10 of 25", Range(cut));
    }

    /// <summary>
    /// Typed on page two: "2" stays, "0" is pulled up to page one, "9" down to page three (21 -
    /// 25), and an empty entry goes to page one.
    /// </summary>
    [Theory]
    [InlineData("2", "11 - 20 of 25")]
    [InlineData("0", "1 - 10 of 25")]
    [InlineData("9", "21 - 25 of 25")]
    [InlineData("", "1 - 10 of 25")]
    public void Pager_TypedPageIsPulledIntoRange(string typed, string range)
    {
        var cut = Table(25);
        cut.Find("button[aria-label=Next]").Click();

        cut.Find("input[type=number]").Change(typed);

        Assert.Equal(range, Range(cut));
    }

    [Fact]
    public void Pager_PageSizeAndAll()
    {
        var cut = Table(25);

        // Size 20 shows rows 1 - 20; the empty value picks the show-all option, which shows all
        // 25, hides the nav and stays selected.
        cut.Find("select").Change("20");
        Assert.Equal("1 - 20 of 25", Range(cut));

        cut.Find("select").Change("");
        Assert.Equal("1 - 25 of 25", Range(cut));
        Assert.Empty(cut.FindAll("nav"));
        Assert.True(cut.Find("option:last-child").HasAttribute("selected"));
    }

    [Fact]
    public void Pager_WithoutAllOptionOffersTheFixedSizes()
    {
        // Without the show-all option only the five fixed sizes are offered, and 5 rows under size
        // 10 leave no nav.
        var cut = Table(5, showAll: false);

        Assert.Equal(new[] { "10", "15", "20", "30", "50" }, cut.FindAll("option").Select(o => o.TextContent));
        Assert.Empty(cut.FindAll("nav"));
    }
}
