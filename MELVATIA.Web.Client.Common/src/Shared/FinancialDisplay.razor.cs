/*
 * Renders a financial summary table from a FinancialsDto, writing the whole tree by hand in
 * BuildRenderTree. The table has one header row built from the dto's label properties. It then has
 * one row per line item showing labor hours, labor cost, composite rate, cost, total value and
 * profit. Elements nest as card div, responsive div, then table, and each is opened and closed
 * explicitly in matching order. Optional child content fills a leading cell that sits beside every
 * row.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Web.Client.Common.Helpers;
using MELVATIA.Web.Client.Common.Modals;
using MELVATIA.Web.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using MELVATIA.Web.Client.Common.Shared;

namespace MELVATIA.Web.Client.Common.Shared;

public class FinancialDisplay : ComponentBase
{
    /// <summary>
    /// Supplies both the column labels and the rows; when it is null or has no line items the
    /// component renders nothing.
    /// </summary>
    [Parameter]
    public FinancialsDto Dto { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    /// <summary>
    /// Appended after the fixed financialcard class, so a caller that passes its own value keeps
    /// financialcard but loses the default background class.
    /// </summary>
    [Parameter]
    public string CSSClass { get; set; } = "financialcardBackground";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Returning here leaves the render tree empty, so ChildContent is not shown either when
        // there are no line items.
        if (Dto == null || Dto.FinancialLineItems == null || Dto.FinancialLineItems.Count == 0)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "financialcard " + CSSClass);
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "table-responsive-sm");
        builder.OpenElement(4, "table");
        builder.AddAttribute(5, "class", "table mb-0");

        builder.OpenElement(6, "tr");
        if (ChildContent != null)
        {
            builder.OpenElement(7, "th");
            // Spans the header row plus every item row, so the child content sits beside the whole
            // table; with 3 line items the rowspan is 4.
            builder.AddAttribute(8, "rowspan", Dto.FinancialLineItems.Count + 1);
            builder.AddContent(9, ChildContent);
            builder.CloseElement();
        }
        builder.OpenElement(10, "th");
        builder.AddAttribute(11, "class", "lineItemLabel");
        builder.AddContent(12, Dto.LineItemNameLabel);
        builder.CloseElement();
        builder.OpenElement(14, "th");
        builder.AddAttribute(15, "class", "text-end");
        builder.AddContent(16, Dto.LaborHoursLabel);
        builder.CloseElement();
        builder.OpenElement(18, "th");
        builder.AddAttribute(19, "class", "text-end");
        builder.AddContent(20, Dto.LaborCostLabel);
        builder.CloseElement();
        builder.OpenElement(22, "th");
        builder.AddAttribute(23, "class", "text-end");
        builder.AddContent(24, Dto.CompositeRateLabel);
        builder.CloseElement();
        builder.OpenElement(26, "th");
        builder.AddAttribute(27, "class", "text-end");
        builder.AddContent(28, Dto.CostLabel);
        builder.CloseElement();
        builder.OpenElement(30, "th");
        builder.AddAttribute(31, "class", "text-end");
        builder.AddContent(32, Dto.TotalValueLabel);
        builder.CloseElement();
        builder.OpenElement(34, "th");
        builder.AddAttribute(35, "class", "text-end");
        builder.AddContent(36, Dto.ProfitMarginLabel);
        builder.CloseElement();
        builder.CloseElement();

        // Each iteration reuses the same sequence numbers, which is what Blazor's diffing expects
        // for content emitted from one source position inside a loop.
        foreach (FinancialLineItemDto item in Dto.FinancialLineItems)
        {
            builder.OpenElement(37, "tr");
            builder.AddAttribute(38, "class", "hover");

            builder.OpenElement(39, "td");
            builder.AddContent(40, item.LineItemName);
            builder.CloseElement();

            builder.OpenElement(42, "td");
            builder.AddAttribute(43, "class", "text-end");
            // A null LaborHours is shown as "0 hrs".
            builder.AddContent(44, item.LaborHours?.ToValueString() ?? "0");
            builder.AddContent(45, " hrs");
            builder.CloseElement();

            builder.OpenElement(47, "td");
            builder.AddAttribute(48, "class", "text-end");
            // A null LaborCost shows a plain 0 rather than a currency-formatted zero; the object
            // cast gives both branches of the conditional one type.
            builder.AddContent(49, item.LaborCost.HasValue ? item.LaborCost.Value.ToCurrencyString() : (object)0);
            builder.CloseElement();

            builder.OpenElement(51, "td");
            builder.AddAttribute(52, "class", "text-end");
            // Uses the standard "C" format, so the symbol and separators follow the current
            // culture, unlike the neighbouring cells that go through ToCurrencyString.
            builder.AddContent(53, item.CompositeRate.ToString("C"));
            builder.AddContent(54, " p/hr");
            builder.CloseElement();

            builder.OpenElement(56, "td");
            builder.AddAttribute(57, "class", "text-end");
            // Same null handling as labor cost: a missing Cost shows a bare 0.
            builder.AddContent(58, item.Cost.HasValue ? item.Cost.Value.ToCurrencyString() : (object)0);
            builder.CloseElement();

            builder.OpenElement(60, "td");
            builder.AddAttribute(61, "class", "text-end");
            builder.AddContent(62, item.TotalValue.HasValue ? item.TotalValue.Value.ToCurrencyString() : (object)0);
            builder.CloseElement();

            builder.OpenElement(64, "td");
            builder.AddAttribute(65, "class", "text-end");
            // Joins the currency-formatted profit with the margin text in parentheses and a
            // percent sign, so both figures share one cell.
            builder.AddContent(66, item.ProfitDollars.ToCurrencyString() + " (" + item.ProfitMargin.ToValueNoDecimalString() + "%)");
            builder.CloseElement();

            builder.CloseElement();
        }

        // Closes table, responsive div and outer card div, in reverse of the order they were
        // opened.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
