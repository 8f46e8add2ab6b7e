/*
 * Renders a 300px-high empty div with a per-instance id, then asks the JavaScript function
 * setupDonutChart to draw into that div using Data. The setup call is made only after the first
 * render, so later changes to Data do not redraw the chart.
 */
using MELVATIA.Infrastructure.Dtos.Charts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace MELVATIA.Web.Client.Common.Charts;

public class Donut : ComponentBase
{
    [Parameter]
    public string? ChartId { get; set; }
    
    [Parameter]
    public List<DonutChartDto>? Data { get; set; }
    /// <summary>
    /// Built from ChartId plus a random suffix, so two charts sharing a ChartId still
    /// get separate DOM ids.
    /// </summary>
    string fullchartId => ChartId + nameSuffix;
    string nameSuffix = Guid.NewGuid().ToString("N");
    [Inject] private IJSRuntime jsRuntime { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", fullchartId);
        builder.AddAttribute(2, "style", "height:300px;");
        builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // This check comes before the firstRender test, so if Data is null on the first render,
        // setupDonutChart is never called for this instance.
        if (Data == null) return;
        
        if (firstRender)
        {
            // Setup waits until after rendering because the script finds the target div by id, and
            // the div only exists in the DOM once rendering has finished.
            await jsRuntime.InvokeVoidAsync("setupDonutChart", fullchartId, Data);
        }
    }
}
