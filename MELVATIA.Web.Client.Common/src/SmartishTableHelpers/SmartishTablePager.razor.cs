/*
 * Renders a pager for a SmartishTable Paginator as three columns: a page-size select, page
 * navigation, and a row-range summary. Every control reads from and writes to the shared Paginator
 * parameter, so its state drives both the table and the next render of this component. The
 * page-number input and the First/Previous/Next/Last buttons all go through the clamping
 * currentPage setter, the buttons by way of SetPage. OnInitialized sets the page size before the
 * first render, so Paginator must already be supplied by then.
 */
using System;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SmartishTable.Paging;

namespace MELVATIA.Web.Client.Common.SmartishTableHelpers;
public class SmartishTablePager : ComponentBase
{
    [Parameter]
    public Paginator Paginator { get; set; }

    [Parameter]
    public bool PageSizeShowAllOption { get; set; } = true;

    [Parameter]
    public int? DefaultPageSize { get; set; } = null;

    /// <summary>
    /// The setter clamps the requested page into 1..PageCount and maps null to 1. For example, with
    /// PageCount 5, typing 9 gives page 5 and typing 0 gives page 1. A null value skips both
    /// comparisons because lifted comparisons with null are false, so it stays at 1.
    /// </summary>
    private int? currentPage
    {
        get
        {
            return Paginator.Page;
        }
        set
        {
            int? page = value;

            page ??= 1;
            if (value < 1)
            {
                page = 1;
            }
            if (value > Paginator.PageCount)
            {
                page = Paginator.PageCount;
            }

            Paginator.Page = page.Value;
        }
    }

    /// <summary>
    /// Runs once, before the first render, and replaces whatever page size the Paginator had with
    /// DefaultPageSize, or with Constants.DefaultPageSize when that is null.
    /// </summary>
    protected override void OnInitialized()
    {
        Paginator.PageSize = DefaultPageSize ?? Constants.DefaultPageSize;
    }

    /// <summary>
    /// Public so parent code can jump to a page with the same clamping that the buttons and the
    /// input use.
    /// </summary>
    public void SetPage(int newPage)
    {
        currentPage = newPage;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row gx-2 smartPager");

        // Page size selection
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-md-auto");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "row gx-2");
        builder.AddMarkupContent(6, "<div class=\"col-auto\"><div class=\"form-control-plaintext\">Display</div></div>");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "col-auto");
        builder.OpenElement(9, "select");
        builder.AddAttribute(10, "class", "form-select");
        builder.AddAttribute(11, "value", BindConverter.FormatValue(Paginator.PageSize));
        // The binder writes the parsed value straight into PageSize. The "All" option has an empty
        // value, which binds as null, meaning no page size.
        builder.AddAttribute(12, "onchange", EventCallback.Factory.CreateBinder(this, (int? value) => Paginator.PageSize = value, Paginator.PageSize));
        // Marks the onchange handler as the updater of "value", so the renderer keeps the
        // browser's current selection in step with PageSize.
        builder.SetUpdatesAttributeName("value");
        foreach (int size in Constants.PageSizes)
        {
            builder.OpenElement(13, "option");
            // Only the option equal to PageSize is selected; a size not in Constants.PageSizes
            // selects none of the numbered options.
            builder.AddAttribute(14, "selected", size == Paginator.PageSize);
            builder.AddAttribute(15, "value", size);
            builder.AddContent(16, size);
            builder.CloseElement();
        }
        if (PageSizeShowAllOption)
        {
            builder.OpenElement(17, "option");
            // "All" is shown as selected exactly when PageSize is null.
            builder.AddAttribute(18, "selected", !Paginator.PageSize.HasValue);
            builder.AddAttribute(19, "value");
            builder.AddContent(20, "All");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Page navigation
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "col-md");
        // When neither direction is enabled, the whole navigation bar is omitted, but the empty
        // col-md div stays in place so the three-column layout holds.
        if (Paginator.IsNextPageEnabled || Paginator.IsPreviousPageEnabled)
        {
            builder.OpenElement(23, "nav");
            builder.OpenElement(24, "ul");
            builder.AddAttribute(25, "class", "pagination justify-content-start justify-content-md-center mb-0");

            // Target pages are passed as lambdas and evaluated at click time, so they use the
            // Paginator's page at that moment rather than at render time.
            AddPageButton(builder, 26, Paginator.Page == 1, () => 1, null, null,
                b => b.AddContent(0, "First"));
            // Previous and Next get the access keys "," and ".", so the Previous title renders as
            // "Previous (,)".
            AddPageButton(builder, 27, !Paginator.IsPreviousPageEnabled, () => Paginator.Page - 1, "Previous", ",",
                b => b.AddMarkupContent(0, "<span aria-hidden=\"true\">&laquo;</span>"));

            builder.OpenElement(28, "li");
            builder.AddAttribute(29, "class", "page-item");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "row gx-2 mx-1");
            builder.AddMarkupContent(32, "<div class=\"col-auto\"><div class=\"form-control-plaintext\">Page</div></div>");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "col-auto");
            builder.OpenElement(35, "input");
            builder.AddAttribute(36, "type", "number");
            builder.AddAttribute(37, "class", "form-control paging-input-width-form-control");
            builder.AddAttribute(38, "value", BindConverter.FormatValue(currentPage, CultureInfo.InvariantCulture));
            // Invariant culture is used for both formatting and parsing, so the number input
            // round-trips regardless of the current culture.
            builder.AddAttribute(39, "onchange", EventCallback.Factory.CreateBinder(this, (int? value) => currentPage = value, currentPage, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            AddPageButton(builder, 40, !Paginator.IsNextPageEnabled, () => Paginator.Page + 1, "Next", ".",
                b => b.AddMarkupContent(0, "<span aria-hidden=\"true\">&raquo;</span>"));
            // Disabled on the final page. The label includes the count, e.g. "Last (7)".
            AddPageButton(builder, 41, Paginator.Page == Paginator.PageCount, () => Paginator.PageCount, null, null,
                b =>
                {
                    b.AddContent(0, "Last (");
                    b.AddContent(1, Paginator.PageCount);
                    b.AddContent(2, ")");
                });

            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        // Row range summary
        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "col-md-auto");
        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "form-control-plaintext");
        builder.OpenElement(46, "em");
        // Shows the lower bound, upper bound and total count as computed by the Paginator, e.g.
        // "11 - 20 of 53".
        builder.AddContent(47, Paginator.PageLowerBound);
        builder.CloseElement();
        builder.AddContent(48, " - ");
        builder.OpenElement(49, "em");
        builder.AddContent(50, Paginator.PageUpperBound);
        builder.CloseElement();
        builder.AddContent(51, " of ");
        builder.OpenElement(52, "em");
        builder.AddContent(53, Paginator.Count);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Emits one pagination item. OpenRegion gives each call its own sequence space, so the inner
    /// sequence numbers 0-9 can be reused by all four buttons without clashing. A null label skips
    /// aria-label, accesskey and title, as for First and Last.
    /// </summary>
    private void AddPageButton(RenderTreeBuilder builder, int sequence, bool disabled, Func<int> targetPage, string label, string accessKey, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "li");
        builder.AddAttribute(1, "class", "page-item " + (disabled ? "disabled" : ""));
        builder.OpenElement(2, "button");
        builder.AddAttribute(3, "type", "button");
        builder.AddAttribute(4, "class", "page-link");
        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPage(targetPage())));
        if (label != null)
        {
            builder.AddAttribute(6, "aria-label", label);
            builder.AddAttribute(7, "accesskey", accessKey);
            builder.AddAttribute(8, "title", $"{label} ({accessKey})");
        }
        builder.AddContent(9, content);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }
}
