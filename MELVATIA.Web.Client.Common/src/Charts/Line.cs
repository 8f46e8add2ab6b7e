/*
 * Renders a watermark logo and an empty chart div with a per-instance id, then draws the chart
 * through the JavaScript function setupLineChart. The first draw happens after the first render;
 * after that, each new set of parameters triggers a redraw. The hasRendered flag links the two
 * lifecycle methods so that JavaScript is never called before the div exists.
 */
using MELVATIA.Infrastructure.Dtos.Outputs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace MELVATIA.Web.Client.Common.Charts
{
    public class Line : ComponentBase
    {
        [Parameter]
        [EditorRequired]
        public string? ChartId { get; set; }

        [Parameter]
        [EditorRequired]
        public LineChartsDto<DateTime>? Data { get; set; }

        /// <summary>
        /// The suffix is fixed when the instance is constructed, so the id stays the same across
        /// re-renders and redraws target the same element.
        /// </summary>
        string fullchartId => ChartId + nameSuffix;
        string nameSuffix = Guid.NewGuid().ToString("N");

        [Inject] IJSRuntime jsRuntime { get; set; } = default!;

        /// <summary>
        /// This becomes true only after the first successful setup call. OnParametersSetAsync also
        /// runs before the first render, when the div is not yet in the DOM.
        /// </summary>
        bool hasRendered = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<img src=\"/_content/MELVATIA.Web.Client.Common/MELVATIA_Logo.png\" class=\"watermark watermark-top-right-amcharts\" alt=\"logo\">\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "id", fullchartId);
            builder.AddAttribute(3, "class", "chart");
            builder.CloseElement();
        }
        
        protected override async Task OnParametersSetAsync()
        {
            // Redraws with the current Data whenever the parent supplies parameters again, but
            // only after the first draw has happened.
            if (hasRendered)
                await jsRuntime.InvokeVoidAsync("setupLineChart", fullchartId, Data);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (Data == null) return;

            if (firstRender)
            {
                await jsRuntime.InvokeVoidAsync("setupLineChart", fullchartId, Data);
                hasRendered = true;
            }
        }
    }
}
