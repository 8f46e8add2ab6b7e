/*
 * Renders ChangeLogCard inside a form for one change log and checks how its markup, cost breakdown
 * and status inputs recalculate and write back into the DTO. RenderCard supplies the shared
 * lookups and a user whose company setting picks the calculation type. Number reads a numeric
 * input back as a decimal. Each test changes a ChangeLogData log before rendering, raises browser
 * events on the markup, then asserts both the shown values and the DTO's own fields, since the
 * card writes edits into the DTO it was given.
 */
using Bunit;
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Tests.Shared;
using MELVATIA.Web.Client.Common.ChangeLogs;

namespace MELVATIA.Tests.ChangeLogs;

// The debounced recalculation after typing a cost, markup or price runs on a timer thread and
// re-renders from there, which the single-threaded WebAssembly host allows but a bUnit renderer
// does not; these tests take the paths that recalculate at once.
public class ChangeLogCardTests : FormTestContext
{
    /// <summary>
    /// The calculation type reaches the card only through the user's company settings. The same DTO
    /// therefore renders as editable markup inputs under SubmittedPrice and as plain text under
    /// Manual.
    /// </summary>
    private IRenderedComponent<ChangeLogCard> RenderCard(ChangeLogDto dto, ChangeLogCalculationTypeEnum calculation) =>
        RenderInForm<ChangeLogCard>(dto, p => p
            .Add(x => x.Dto, dto)
            .Add(x => x.ListDataDto, ChangeLogData.ListData())
            .Add(x => x.UserInfo, ChangeLogData.User(calculation)));

    /// <summary>
    /// Matches the first input whose id starts with the given name. Parsing with the invariant
    /// culture reads a value such as "150.00" the same in any test culture, and a missing value
    /// attribute makes the parse throw.
    /// </summary>
    private static decimal Number(IRenderedComponent<ChangeLogCard> cut, string id) =>
        decimal.Parse(cut.Find($"input[id^='{id}']").GetAttribute("value")!, System.Globalization.CultureInfo.InvariantCulture);

    [Fact]
    public void MarkupToggle_RecalculatesBothFiguresFromCostAndPrice()
    {
        // A price of 1150 against a cost of 1000 gives a markup of 150 dollars, which is 15% of
        // the cost.
        var dto = ChangeLogData.Log(1, "P-1", "Roof repair", 1150, 11);
        dto.EstimatedCost = 1000;
        dto.ShowMarkupByPercent = true;
        var cut = RenderCard(dto, ChangeLogCalculationTypeEnum.SubmittedPrice);
        // While the card shows markup by percent, nothing has been calculated yet, so the percent
        // input starts without a value.
        Assert.Null(cut.Find("input[id^='MarkupPercent']").GetAttribute("value"));

        // Switching the radio to dollars recalculates at once and writes both figures to the DTO,
        // not only the one shown.
        cut.Find("input[type=radio][value=False]").Change("False");

        Assert.Equal(150m, Number(cut, "MarkupDollars"));
        Assert.Equal((150m, 15m), (dto.MarkupDollars, dto.MarkupPercent));

        // Switching back shows the percent already computed, 15, without another edit.
        cut.Find("input[type=radio][value=True]").Change("True");
        Assert.Equal(15m, Number(cut, "MarkupPercent"));
    }

    /// <summary>
    /// Under Manual pricing the markup is read-only text in the form "$dollars (percent%)", with
    /// "No Data" for each missing figure. The by-percent and by-dollars radios are not rendered.
    /// </summary>
    [Theory]
    [InlineData(150.0, 15.0, "$150.00 (15%)")]
    [InlineData(null, null, "No Data (No Data)")]
    public void ManualPricing_ShowsMarkupAsText(double? dollars, double? percent, string shown)
    {
        var dto = ChangeLogData.Log(1, "P-1", "Roof repair", 1150, 11);
        dto.MarkupDollars = (decimal?)dollars;
        dto.MarkupPercent = (decimal?)percent;

        var cut = RenderCard(dto, ChangeLogCalculationTypeEnum.Manual);

        Assert.Equal(shown, cut.Find(".form-control-plaintext").TextContent.Trim());
        Assert.Empty(cut.FindAll("input[type=radio]"));
    }

    /// <summary>
    /// The label total is labor plus every cost code that has a cost, for example 300 + 100 + 50 =
    /// 450. With neither labor nor any costed code, the label reads "(N/A)" and the enclosing
    /// fieldset is disabled.
    /// </summary>
    [Theory]
    [InlineData(300.0, new double[] { 100, 50 }, "$450.00", false)]
    [InlineData(null, new double[] { 100 }, "$100.00", false)]
    [InlineData(300.0, new double[0], "$300.00", false)]
    [InlineData(null, new double[0], "(N/A)", true)]
    public void CostBreakdownTotal_IsLaborPlusCostCodesWithAValue(double? labor, double[] codes, string total, bool disabled)
    {
        // The log has no submitted price, and each case also appends a cost code with no estimated
        // cost, which adds nothing to the total.
        var dto = ChangeLogData.Log(1, "P-1", "Roof repair", null, 10);
        dto.EstimatedLaborCost = (decimal?)labor;
        dto.ChangeLogCostCodes = codes.Select(c => new ChangeLogCostCodeDto { Name = "Code", EstimatedCost = (decimal)c })
            .Append(new ChangeLogCostCodeDto { Name = "Empty" }).ToList();

        var cut = RenderCard(dto, ChangeLogCalculationTypeEnum.SubmittedPrice);

        var label = cut.Find("input[id^='UseEstimatedCostBreakdown'] + label").TextContent.Trim();
        Assert.Equal($"Use Estimated Cost Breakdown: {total}", label);
        Assert.Equal(disabled, cut.Find("input[id^='UseEstimatedCostBreakdown']").Closest("fieldset")!.HasAttribute("disabled"));
    }

    [Fact]
    public void EditingACostCode_UpdatesTheBreakdownTotal()
    {
        var dto = ChangeLogData.Log(1, "P-1", "Roof repair", null, 10);
        dto.EstimatedLaborCost = 300;
        dto.ChangeLogCostCodes = [new() { Name = "Material" }, new() { Name = "Equipment" }];
        var cut = RenderCard(dto, ChangeLogCalculationTypeEnum.SubmittedPrice);

        // Expands the breakdown before looking for the Material input.
        cut.Find("span.btn-expandcollapse").Click();
        cut.Find("label[title=Material] ~ div input").Change("125.5");

        // Typing 125.5 for Material gives 300 labor + 125.5 = 425.50, while the log's own
        // estimated cost is left null.
        Assert.Equal(125.5m, dto.ChangeLogCostCodes[0].EstimatedCost);
        Assert.EndsWith("$425.50", cut.Find("input[id^='UseEstimatedCostBreakdown'] + label").TextContent.Trim());
        Assert.Null(dto.EstimatedCost);
    }

    [Fact]
    public void StatusSelect_KeepsTheStatusTypeInStep_AndSelectClearsIt()
    {
        var dto = ChangeLogData.Log(1, "P-1", "Roof repair", 1000, 10);
        var cut = RenderCard(dto, ChangeLogCalculationTypeEnum.SubmittedPrice);

        // Lookup 12 is the Approved entry of ChangeLogData.Statuses, whose status type is
        // Included, so the select updates the type along with the id.
        cut.Find("select[id^='CurrentStatusLookupId']").Change("12");
        Assert.Equal(ChangeLogStatusTypeEnum.Included, dto.CurrentStatus);

        // Choosing 0 resets the id to 0 and the status type back to Pending.
        cut.Find("select[id^='CurrentStatusLookupId']").Change("0");
        Assert.Equal((0, ChangeLogStatusTypeEnum.Pending), (dto.CurrentStatusLookupId, dto.CurrentStatus));
    }
}
