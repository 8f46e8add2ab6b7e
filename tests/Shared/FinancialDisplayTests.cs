/*
 * Renders the financial table alone and checks its labels, row formatting and empty cases. Base
 * has every value set, so the profit column can be traced. 150000 total value minus 90000 cost is
 * $60,000.00, and 60000 divided by 150000 is a 40% margin. Changes has only a name, so its numbers
 * show as zero.
 */
using Bunit;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Web.Client.Common.Shared;
using Microsoft.AspNetCore.Components;

namespace MELVATIA.Tests.Shared;

public class FinancialDisplayTests : FormTestContext
{
    private static FinancialsDto Financials() => new()
    {
        LineItemNameLabel = "Item",
        FinancialLineItems =
        [
            new() { LineItemName = "Base", LaborHours = 1200, LaborCost = 60000, Cost = 90000, TotalValue = 150000 },
            new() { LineItemName = "Changes" },
        ],
    };

    [Fact]
    public void Table_ShowsLabelsAndOneRowPerLineItem()
    {
        var cut = Render<FinancialDisplay>(p => p.Add(x => x.Dto, Financials()));

        Assert.Equal(["Item", "Labor Hours", "Labor Cost", "Composite Rate", "Cost", "Total Value", "Profit (Margin)"], Texts(cut, "th"));
        var rows = cut.FindAll("tr.hover").Select(r => r.QuerySelectorAll("td").Select(td => td.TextContent.Trim()).ToArray()).ToArray();
        // Column 3, the composite rate, is left out by both slices.
        Assert.Equal(["Base", "1,200 hrs", "$60,000.00"], rows[0][..3]);
        Assert.Equal(["$90,000.00", "$150,000.00", "$60,000.00 (40%)"], rows[0][4..]);
        // Unset amounts show a bare 0 instead of $0.00. The profit cell still formats as currency,
        // with 0% even though the total value is zero.
        Assert.Equal(["Changes", "0 hrs", "0"], rows[1][..3]);
        Assert.Equal(["0", "0", "$0.00 (0%)"], rows[1][4..]);
    }

    [Fact]
    public void ChildContent_SpansTheHeaderAndEveryRow()
    {
        var cut = Render<FinancialDisplay>(p => p.Add(x => x.Dto, Financials()).AddChildContent("<b>Project</b>"));

        // With two line items, the child header cell spans 3 rows: the header row plus one per
        // item.
        Assert.Equal("3", cut.Find("th[rowspan]").GetAttribute("rowspan"));
        Assert.Equal("Project", cut.Find("th[rowspan]").TextContent);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WithoutData_NothingIsShown(bool withDto)
    {
        // Both a null Dto and a Dto whose line items are null render no markup at all.
        var cut = Render<FinancialDisplay>(p => p.Add(x => x.Dto, withDto ? new FinancialsDto { FinancialLineItems = null! } : null));

        Assert.Empty(cut.Markup.Trim());
    }
}
