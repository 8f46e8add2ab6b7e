/*
 * Modal dialog for finding a project by text and opening it. A BlazoredTypeahead sends the user's
 * text to SearchProjects once at least three characters are typed and after a short debounce;
 * SearchProjects queries the authorized client, and RenderSearchResult draws each hit. Choosing a
 * hit goes through the SelectedProject setter, which navigates to the project's page built from
 * the configured CoreUri and closes the modal. Clicking the backdrop or the X button cancels the
 * modal instead. After the first render, a captured component reference puts focus in the
 * typeahead.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Blazored.Typeahead;
using MELVATIA.Common;
using MELVATIA.Infrastructure.Dtos.Projects;
using MELVATIA.Web.Client.Common.Services;
using MELVATIA.Web.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using System.Linq.Expressions;

namespace MELVATIA.Web.Client.Common.Layouts.Helpers
{
    public class ProjectSearch : ComponentBase
    {
        /// <summary>
        /// Scoped-CSS attribute added as a bare attribute to every element so this component's
        /// isolated styles match. The same value is written literally into the icon markup below,
        /// so both must change together.
        /// </summary>
        private const string CssScope = "b-ysi9d0h3nk";

        /// <summary>
        /// The null-forgiving uses below assume these services are registered.
        /// </summary>
        [Inject] private CommonAuthorizedClient? authorizedClient { get; set; }
        [Inject] private NavigationManager? navigationManager { get; set; }
        /// <summary>
        /// Supplied by Blazored.Modal when this component is shown as modal content; the close and
        /// cancel calls depend on it.
        /// </summary>
        [CascadingParameter] private BlazoredModalInstance? BlazoredModal { get; set; }

        /// <summary>
        /// Set by the reference capture in BuildRenderTree and used in OnAfterRender to focus the
        /// input.
        /// </summary>
        private BlazoredTypeahead<ProjectDashboardDto, ProjectDashboardDto>? projectSearcher;

        [Inject]
        private IConfiguration? configuration { get; set; }

        /// <summary>
        /// Base address for project links, read from configuration in OnInitialized.
        /// </summary>
        private string? coreUri;

        /// <summary>
        /// The component draws the Bootstrap modal itself: an outer dialog wrapper, a backdrop, and
        /// a dialog holding the search box and the close button. Sequence numbers must stay fixed
        /// for each position for Blazor's diff. The numbers inside RenderSearchResult belong to a
        /// separate builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal fade show d-block");
            builder.AddAttribute(2, "tabindex", "-1");
            builder.AddAttribute(3, "role", "dialog");
            builder.AddAttribute(4, CssScope);

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "modal-backdrop fade show");
            // Clicking outside the dialog cancels the modal, the same as the X button.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BlazoredModal!.CancelAsync()));
            builder.AddAttribute(8, CssScope);
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "modal-dialog project-search-dialog modal-lg");
            builder.AddAttribute(12, "role", "document");
            builder.AddAttribute(13, CssScope);
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "modal-content");
            builder.AddAttribute(16, CssScope);
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "modal-body");
            builder.AddAttribute(19, CssScope);
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "row align-items-center");
            builder.AddAttribute(22, CssScope);

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "col");
            builder.AddAttribute(25, CssScope);
            builder.OpenComponent<BlazoredTypeahead<ProjectDashboardDto, ProjectDashboardDto>>(26);
            // The cast selects the delegate type the typeahead expects. The ! suppresses the
            // nullability difference between the method's nullable result and that delegate.
            builder.AddAttribute(27, "SearchMethod", (Func<string, Task<IEnumerable<ProjectDashboardDto>>>)SearchProjects!);
            builder.AddAttribute(28, "Placeholder", "Search Projects...");
            // Fewer than three characters starts no search, and HelpTemplate tells the user so. A
            // debounce of 100 milliseconds waits for a pause in typing before SearchMethod is
            // called.
            builder.AddAttribute(29, "MinimumLength", 3);
            builder.AddAttribute(30, "Debounce", 100);
            // Value is always null (see SelectedProject), so the box never keeps a selection.
            // Picking a result goes to ValueChanged, which runs the navigating setter.
            builder.AddAttribute(31, "Value", SelectedProject);
            builder.AddAttribute(32, "ValueChanged", EventCallback.Factory.Create<ProjectDashboardDto?>(this, value => SelectedProject = value));
            // Supplies the bound-value expression the typeahead pairs with Value and ValueChanged.
            builder.AddAttribute(33, "ValueExpression", (Expression<Func<ProjectDashboardDto?>>)(() => SelectedProject));
            builder.AddAttribute(34, "HelpTemplate", (RenderFragment)(help => help.AddContent(35, "Must type at least 3 characters to search")));
            builder.AddAttribute(36, "NotFoundTemplate", (RenderFragment<string>)(searchText => notFound => notFound.AddContent(37, "Nothing Found")));
            builder.AddAttribute(38, "SelectedTemplate", (RenderFragment<ProjectDashboardDto>)(selected => selectedBuilder => selectedBuilder.AddContent(39, selected?.Name)));
            builder.AddAttribute(40, "ResultTemplate", (RenderFragment<ProjectDashboardDto>)RenderSearchResult);
            // Stored when the typeahead is created so OnAfterRender can focus it.
            builder.AddComponentReferenceCapture(77, component => projectSearcher = (BlazoredTypeahead<ProjectDashboardDto, ProjectDashboardDto>)component);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "col-auto");
            builder.AddAttribute(81, CssScope);
            builder.OpenElement(82, "button");
            builder.AddAttribute(83, "class", "btn btn-primary nav-item mt-1 mt-md-0 me-1");
            // Cancels rather than closes, so the caller receives a cancelled modal result.
            builder.AddAttribute(84, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BlazoredModal!.CancelAsync()));
            builder.AddAttribute(85, "type", "button");
            builder.AddAttribute(86, CssScope);
            // Raw markup gets no AddAttribute call, so the scope attribute is written into the
            // icon tag by hand.
            builder.AddMarkupContent(87, "<i class=\"fa-solid fa-x\" b-ysi9d0h3nk></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the block for one search hit: name and customer on the left, colored status on
        /// the right, then a second row with the proposal and project numbers when present. The
        /// null checks let it draw empty cells for a null item.
        /// </summary>
        private RenderFragment RenderSearchResult(ProjectDashboardDto resultDto) => builder =>
        {
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "row mx-0");
            builder.AddAttribute(43, CssScope);

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "col");
            builder.AddAttribute(46, CssScope);
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, CssScope);
            builder.AddContent(49, resultDto?.Name);
            builder.CloseElement();
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, CssScope);
            builder.AddContent(53, resultDto?.CustomerName);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "col");
            builder.AddAttribute(57, CssScope);
            builder.OpenElement(58, "strong");
            // Uses the same status color and display-name helpers as ProjectHeader, so a status
            // looks the same in both places.
            builder.AddAttribute(59, "class", resultDto == null ? null : StringExtensions.GetStatusTextColor(resultDto.ProjectStatusTypeId.ToString()));
            builder.AddAttribute(60, CssScope);
            builder.AddContent(61, resultDto == null ? null : EnumExtensions.GetDisplayName(resultDto.ProjectStatusTypeId));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "row mx-0");
            builder.AddAttribute(65, CssScope);
            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "col");
            builder.AddAttribute(68, CssScope);
            // Blank or whitespace numbers are left out, so a hit may show one number line, both or
            // neither.
            if (!string.IsNullOrWhiteSpace(resultDto?.ProposalNumber))
            {
                builder.OpenElement(69, "div");
                builder.AddAttribute(70, CssScope);
                builder.AddContent(71, "Proposal #:  ");
                builder.AddContent(72, resultDto?.ProposalNumber);
                builder.CloseElement();
            }
            if (!string.IsNullOrWhiteSpace(resultDto?.ProjectNumber))
            {
                builder.OpenElement(73, "div");
                builder.AddAttribute(74, CssScope);
                builder.AddContent(75, "Project #: ");
                builder.AddContent(76, resultDto?.ProjectNumber);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        };

        protected override void OnInitialized()
        {
            // Read once, from the "CoreUri" configuration key.
            coreUri = configuration.GetValue<string>("CoreUri");
        }

        /// <summary>
        /// Focusing needs the rendered input, so it waits until after the first render; later
        /// renders leave focus alone.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                projectSearcher!.Focus();
            }
        }

        /// <summary>
        /// The getter returns null, so the typeahead never holds a selection. Setting a non-null
        /// project navigates to the URI from MELVATIAUriBuilder.ForProject(coreUri, Id), then
        /// starts closing the modal without awaiting it. A null value does nothing.
        /// </summary>
        ProjectDashboardDto? SelectedProject { get => null; set { if (value == null) return; navigationManager.NavigateTo(MELVATIAUriBuilder.ForProject(coreUri, value.Id)); BlazoredModal!.CloseAsync(); } }

        /// <summary>
        /// Wraps the raw search text in a ProjectSearchDto and returns the client's results
        /// unchanged; that call decides what matches.
        /// </summary>
        private async Task<IEnumerable<ProjectDashboardDto>?> SearchProjects(string searchText)
        {
            return await authorizedClient!.SearchProjects(new ProjectSearchDto { SearchText = searchText });
        }
    }
}
