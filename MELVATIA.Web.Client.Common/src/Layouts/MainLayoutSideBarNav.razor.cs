/*
 * Lays out project pages: a side menu, a project header and the page Body inside a "page" block,
 * with the top navigation menu above and the footer and toast host below. The layout passes itself
 * down as a cascading value named "Layout". Hosted pages can then call SetProjectId and read
 * ProjectId, Dto, UserInfo and IsReadonly. SetProjectId raises ProjectIdUpdated, then fetches the
 * header through CommonAuthorizedClient and raises DtoUpdated. User claims are rebuilt from the
 * cascaded authentication state on each parameter set.
 */
namespace MELVATIA.Web.Client.Common.Layouts;

using MELVATIA.Web.Client.Common.Layouts.Helpers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using System.Threading.Tasks;
using Blazored.Toast;
using Blazored.Toast.Configuration;
using MELVATIA.Infrastructure.Dtos.Projects;
using MELVATIA.Web.Common.UserIdentity;
using MELVATIA.Web.Client.Common.Services;

public class MainLayoutSideBarNav : LayoutComponentBase
{
    private const string ScopeAttribute = "b-dk5d6jvpwj";

    [Inject]
    private CommonAuthorizedClient authorizedClient { get; set; } = default!;

    [CascadingParameter]
    private Task<AuthenticationState> authenticationStateTask { get; set; } = default!;

    /// <summary>
    /// Set in OnParametersSetAsync and null before that, which IsReadonly treats as read-only.
    /// </summary>
    public UserClaimBuilder UserInfo { get; set; } = default!;

    public bool IsReadonly
    {
        get
        {
            // Trace of the checks: null UserInfo gives true. ProjectsAllAddEditDelete gives false.
            // ProjectsAssignedAddEditDelete gives false only when Dto exists and IsAssigned is
            // true. Any other case, including a null Dto, gives true.
            if (UserInfo == null) { return true; }

            if (UserInfo.UserPolicies.ProjectsAllAddEditDelete) { return false; }
            if (UserInfo.UserPolicies.ProjectsAssignedAddEditDelete) { if (Dto?.IsAssigned == true) { return false; } }

            return true;
        }
    }

    public int? ProjectId { get; set; }
    /// <summary>
    /// Null when no project is selected or the id was cleared.
    /// </summary>
    public ProjectHeaderDto? Dto { get; set; } = default!;
    /// <summary>
    /// Subscribers must be attached before SetProjectId or LoadProjectHeader run to hear of them;
    /// with none attached, the events are skipped.
    /// </summary>
    public event Action DtoUpdated = default!;
    public event Action ProjectIdUpdated = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<NavMenu>(0);
        builder.CloseComponent();
        builder.AddMarkupContent(1, "\n\n");

        // The page markup is built as a fragment so it can become the cascading value's
        // ChildContent. It uses sequence numbers 6–22, which sit between the cascading value's 2–5
        // and the footer's 23 onwards.
        RenderFragment page = inner =>
        {
            inner.OpenElement(6, "div");
            inner.AddAttribute(7, "class", "page");
            inner.AddAttribute(8, ScopeAttribute);

            inner.OpenElement(9, "div");
            inner.AddAttribute(10, "class", "sidebar");
            inner.AddAttribute(11, ScopeAttribute);
            inner.OpenComponent<SideNavMenu>(12);
            inner.CloseComponent();
            inner.CloseElement();
            inner.AddMarkupContent(13, "\n\n    ");

            inner.OpenElement(14, "div");
            inner.AddAttribute(15, "class", "container-fluid");
            inner.AddAttribute(16, ScopeAttribute);
            inner.OpenComponent<ProjectHeader>(17);
            inner.CloseComponent();
            inner.AddMarkupContent(18, "\n      ");
            inner.OpenElement(19, "div");
            inner.AddAttribute(20, "class", "body-content");
            inner.AddAttribute(21, ScopeAttribute);
            inner.AddContent(22, Body);
            inner.CloseElement();
            inner.CloseElement();

            inner.CloseElement();
        };

        // share this layout with the pages it hosts
        builder.OpenComponent<CascadingValue<MainLayoutSideBarNav>>(2);
        // Receivers must ask for the name "Layout" in their CascadingParameter to get this
        // instance.
        builder.AddAttribute(3, "Name", "Layout");
        builder.AddAttribute(4, "Value", this);
        builder.AddAttribute(5, "ChildContent", page);
        builder.CloseComponent();
        builder.AddMarkupContent(23, "\n\n");

        builder.OpenComponent<Footer>(24);
        builder.CloseComponent();
        builder.AddMarkupContent(25, "\n");

        builder.OpenComponent<BlazoredToasts>(26);
        builder.AddAttribute(27, "Position", ToastPosition.TopRight);
        builder.AddAttribute(28, "ShowProgressBar", true);
        builder.AddAttribute(29, "IconType", IconType.FontAwesome);
        builder.AddAttribute(30, "SuccessIcon", "fa fa-thumbs-up");
        builder.AddAttribute(31, "InfoIcon", "fa fa-info");
        builder.AddAttribute(32, "ErrorIcon", "fa fa-bug");
        builder.AddAttribute(33, "WarningIcon", "fa fa-triangle-exclamation");
        builder.AddAttribute(34, "Timeout", 7);
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs on every parameter update, so UserInfo follows the current authentication state.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        var state = await authenticationStateTask;
        UserInfo = new UserClaimBuilder(state.User);
    }

    // direct set of id
    public async Task SetProjectId(int projectId)
    {
        // A zero or negative id clears the header and ProjectId but raises no event.
        if (projectId <= 0)
        {
            // Since ProjectId becomes null, a later call with the previous id counts as a change.
            // For example, 5, then 0, then 5 reloads the header.
            Dto = null;
            ProjectId = null;
            return;
        }

        // proceed if changed
        if (ProjectId != projectId)
        {
            // A repeated id skips everything. Calling with 5 while ProjectId is already 5 raises
            // no event and fetches nothing.
            ProjectId = projectId;
            // Raised before the load, so listeners see the new ProjectId while Dto still holds the
            // previous header.
            ProjectIdUpdated?.Invoke();

            // The load is awaited, so Dto is replaced (or the fetch's failure thrown) before this
            // method completes; listeners hear of the result through DtoUpdated.
            await LoadProjectHeader();
        }
    }

    /// <summary>
    /// Public so callers can refresh Dto for the current id without changing it.
    /// </summary>
    public async Task LoadProjectHeader()
    {
        // Does nothing while ProjectId is null.
        if (ProjectId.HasValue)
        {
            Dto = await authorizedClient.GetProjectHeader(ProjectId.Value);
            // Raised only after the fetch returns. If GetProjectHeader throws, Dto keeps its old
            // value and no event fires.
            DtoUpdated?.Invoke();
        }
    }
}
