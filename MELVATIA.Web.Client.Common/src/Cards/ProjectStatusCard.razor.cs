/*
 * Renders a clickable header for one project status showing its display name and project count.
 * When expanded, it lists that status's projects as ProjectCard components inside a Virtualize
 * container. Clicking the header flips showCards, and the re-render shows or hides the list.
 */
using MELVATIA.Common;
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos.Projects;
using MELVATIA.Web.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using System.Reflection;

namespace MELVATIA.Web.Client.Common.Cards;

public class ProjectStatusCard : ComponentBase
{
    [Parameter, EditorRequired] public ProjectStatusTypeEnum Status { get; set; }
    [Parameter] public List<ProjectDashboardDto> Items { get; set; }
    [Parameter, EditorRequired] public List<PropertyInfo> DtoProperties { get; set; }

    private bool showCards;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mb-2");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "project-status-card canSelect " + StringExtensions.GetProjectStatusBorderColor(Status.ToString()) + " " + StringExtensions.GetStatusTextColor(Status.ToString()));
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowHideProjects));
        builder.OpenElement(5, "i");
        builder.AddAttribute(6, "class", "fa-fw fa-solid fa-circle-chevron-" + (showCards ? "down" : "right"));
        builder.CloseElement();
        builder.AddMarkupContent(7, " ");
        builder.AddContent(8, EnumExtensions.GetDisplayName(Status));
        builder.AddContent(9, " (");
        // A null Items list is shown as a count of 0.
        builder.AddContent(10, Items?.Count ?? 0);
        builder.AddMarkupContent(11, ")");
        builder.CloseElement();

        // With a null Items list, only the header renders, even when expanded.
        if (showCards && Items != null)
        {
            RenderFragment<ProjectDashboardDto> cardTemplate = item => b =>
            {
                b.OpenComponent<ProjectCard>(0);
                b.AddAttribute(1, "Dto", item);
                b.AddAttribute(2, "DtoProperties", DtoProperties);
                // Keying by project Id ties each ProjectCard instance to its project. Its expanded
                // state then stays with that project as Virtualize changes which items are
                // rendered.
                b.SetKey(item.Id);
                b.CloseComponent();
            };

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "project-cards");
            builder.OpenComponent<Virtualize<ProjectDashboardDto>>(14);
            builder.AddAttribute(15, "Items", Items);
            // ItemSize is the estimated height of one card in pixels, used to size the scroll
            // spacers. OverscanCount renders three extra cards beyond the visible area.
            builder.AddAttribute(16, "ItemSize", 140f);
            builder.AddAttribute(17, "OverscanCount", 3);
            builder.AddAttribute(18, "ChildContent", cardTemplate);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void ShowHideProjects() => showCards = !showCards;
}
