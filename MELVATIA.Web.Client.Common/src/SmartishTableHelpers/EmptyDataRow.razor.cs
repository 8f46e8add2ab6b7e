/*
 * Renders a placeholder message for tables with no data, defaulting to "No Data". With a column
 * count, it builds a full table row whose single bold, centered cell spans that many columns.
 * Without one, it emits only the plain text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.RenderTree;

namespace MELVATIA.Web.Client.Common.SmartishTableHelpers
{
    public class EmptyDataRow : ComponentBase
    {
        [Parameter] public int? ColSpan { get; set; }
        [Parameter] public string Message { get; set; } = "No Data";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ColSpan.HasValue)
            {
                builder.OpenElement(0, "tr");
                builder.OpenElement(1, "td");
                // Example: ColSpan 4 yields <tr><td colspan="4" class="text-center"><strong>No
                // Data</strong></td></tr>.
                builder.AddAttribute(2, "colspan", ColSpan.Value);
                builder.AddAttribute(3, "class", "text-center");
                builder.OpenElement(4, "strong");
                builder.AddContent(5, Message);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(6, Message);
            }
        }
    }
}
