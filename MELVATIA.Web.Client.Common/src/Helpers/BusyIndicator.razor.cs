/*
 * Shows a loading block with a logo image and a message while IsBusy is true, and renders nothing
 * when it is false. IsBusy defaults to true, so an instance with no parameters displays
 * "Loading..." until the parent passes false.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace MELVATIA.Web.Client.Common.Helpers
{
    public class BusyIndicator : ComponentBase
    {
        [Parameter] 
        public bool IsBusy { get; set; } = true;
        [Parameter] 
        public string Message { get; set; } = "Loading...";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (IsBusy)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "busy-indicator-wrapper");
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "busy-indicator");
                // Fixed markup inserted as raw HTML; the image path points into this library's
                // static web assets.
                builder.AddMarkupContent(4, "<img src=\"/_content/MELVATIA.Web.Client.Common/loading_logo.png\" alt=\"loading\">\n      ");
                builder.OpenElement(5, "strong");
                builder.AddContent(6, Message);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }
    }
}
