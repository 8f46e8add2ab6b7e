/*
 * Renders a "% Complete" label above a 4rem-high div with a per-instance id, then draws into that
 * div once through the JavaScript function setupProgressDonutChart. The chart is set up only after
 * the first render, and later changes to Data do not redraw it.
 */
using MELVATIA.Infrastructure.Dtos.Charts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace MELVATIA.Web.Client.Common.Charts;

public class ProgressDonut : ComponentBase
{
    [Parameter]
    public string? ChartId { get; set; }    
    [Parameter]
    public List<DonutChartDto>? Data { get; set; }

    [Inject] private IJSRuntime jsRuntime { get; set; } = default!;
    /// <summary>
    /// Because the suffix is random, callers cannot predict the final id; JavaScript receives it
    /// only through the setup call.
    /// </summary>
    private string fullchartId => ChartId + nameSuffix;
    /// <summary>
    /// A random suffix makes the element id unique per instance when ChartId repeats.
    /// </summary>
    private string nameSuffix = Guid.NewGuid().ToString("N");

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div>% Complete</div>\n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "id", fullchartId);
        builder.AddAttribute(3, "style", "height:4rem;");
        builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // If Data is null on the first render, the firstRender pass is used up and the chart is
        // never set up for this instance.
        if (Data == null) return;
        
        if (firstRender)
        {
            // Runs after rendering so that the div with fullchartId is already in the DOM when the
            // script looks it up.
            await jsRuntime.InvokeVoidAsync("setupProgressDonutChart", fullchartId, Data);
        }
    }
}
