/*
 * Renders a project's side navigation menu by building the Blazor render tree directly in code
 * instead of markup. Each link is a configured base URI, followed by "project/", the cascaded
 * layout's project id and a page path. Which links appear depends on the layout's project status,
 * the company's JPAC module setting and two authorization policies. Two flags hold the open state
 * of the nested JPAC and Accounting Entry submenus; the current URL sets them at startup and
 * header clicks flip them. The component subscribes once to the layout's change events to
 * re-render, and unsubscribes on disposal.
 */
using MELVATIA.Common.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using MELVATIA.Common.Constants;
using MELVATIA.Common.Resources;

namespace MELVATIA.Web.Client.Common.Layouts
{
    /// <summary>
    /// Implements IDisposable so it can detach the handlers it attaches to the layout's events.
    /// </summary>
    public class SideNavMenu : ComponentBase, IDisposable
    {
        [Inject]
        IConfiguration configuration { get; set; }

        [Inject]
        NavigationManager navigationManager {  get; set; }

        [Inject]
        private IStringLocalizer<SharedResource> SharedLocalizer { get; set; }

        /// <summary>
        /// BuildRenderTree, OnParametersSet and Dispose dereference this without a null check, so a
        /// cascading value named "Layout" must be supplied.
        /// </summary>
        [CascadingParameter(Name = "Layout")]
        public MainLayoutSideBarNav Layout { get; set; }

        /// <summary>
        /// Every element this class emits gets this as a valueless attribute, so that scoped CSS
        /// selectors, which match on the attribute, also apply to hand-built elements.
        /// </summary>
        private const string CssScope = "b-7se6vabz7h";

        /// <summary>
        /// Ensures the layout events are subscribed to only once, even though OnParametersSet runs
        /// on every parameter update.
        /// </summary>
        private bool firstLoad = true;
        /// <summary>
        /// Base URIs are prepended directly to "project/...", so each must end with a slash; for
        /// example "/core/" with project 42 gives "/core/project/42/setup".
        /// </summary>
        private string coreUri;
        private string pnbUri;
        private string tpacUri;
        private string jpacUri;

        /// <summary>
        /// A null attribute value is omitted by Blazor, so the outer div is rendered with no class.
        /// </summary>
        private string NavMenuCssClass
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The two submenu flags start closed and only change through the toggle methods.
        /// </summary>
        private bool isJPACMenuExpanded = false;
        private bool isAccountingEntryMenuExpanded = false;

        // Policy for checking productivty function roles and above
        private const string productivityDifferntialChartPolicy = "JPACProductivityDifferentialChartAll";

        // Policy for checking laborCode function roles and above
        private const string laborCodeDifferentialChartPolicy = "JPACLaborCodeProductivityDifferentialChartAll";

        /// <summary>
        /// Every call site uses a fixed literal sequence number, so frames keep the same numbers
        /// across renders whether or not the conditional blocks are emitted, which lets the diff
        /// match them up.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", NavMenuCssClass);
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "ul");
            builder.AddAttribute(4, "class", "nav flex-column");
            builder.AddAttribute(5, CssScope);

            // Matches All so the overview link is active only on the exact project URL; with
            // Prefix it would also light up on every project sub-page.
            AddNavItem(builder, 6, "nav-item", $"{coreUri}project/{Layout?.ProjectId}", NavLinkMatch.All, IconLabel("fa-circle-info", "Project Overview"));
            AddNavItem(builder, 7, "nav-item", $"{coreUri}project/{Layout?.ProjectId}/setup", NavLinkMatch.Prefix, IconLabel("fa-list-check", "Project Setup"));

            // Proposals and Change Log appear only once the project has left Draft; while Dto is
            // null they are hidden.
            if (Layout.Dto != null && Layout.Dto.ProjectStatusTypeId != ProjectStatusTypeEnum.Draft)
            {
                AddNavItem(builder, 8, "nav-item", $"{pnbUri}project/{Layout?.ProjectId}/proposals", NavLinkMatch.Prefix, IconLabel("fa-clipboard-list", "Proposals"));
                AddNavItem(builder, 9, "nav-item", $"{coreUri}project/{Layout?.ProjectId}/changelog", NavLinkMatch.Prefix, IconLabel("fa-handshake", SharedLocalizer["ChangeLog"].Value));
            }

            // Passing null leaves Match unset, so NavLink uses its default matching.
            AddNavItem(builder, 10, "nav-item", $"{coreUri}project/{Layout?.ProjectId}/contacts", null, IconLabel("fa-user-group", "Contacts"));

            if (Layout.Dto != null && Layout.Dto.ProjectStatusTypeId == ProjectStatusTypeEnum.Awarded)
            {
                AddNavItem(builder, 11, "nav-item", $"{pnbUri}project/{Layout?.ProjectId}/accounting", null, IconLabel("fa-money-check-alt", "Accounting"));
                AddNavItem(builder, 12, "nav-item", $"{coreUri}project/{Layout?.ProjectId}/JPAC", null, IconLabel("fa-plug-circle-plus", SharedLocalizer["JPAC"].Value + " Interconnection"));
            }

            // The JPAC group needs a JPAC-eligible status as well as an active JPAC module in the
            // company settings.
            if (Layout.Dto != null
                && Statuses.JPACStatuses.Contains(Layout.Dto.ProjectStatusTypeId)
                && Layout.UserInfo.CompanySettingsData != null
                && Layout.UserInfo.CompanySettingsData.Modules[ModulesEnum.JPAC].IsActive)
            {
                builder.OpenElement(13, "li");
                builder.AddAttribute(14, "class", "nav-item");
                builder.AddAttribute(15, CssScope);
                // The "open" class follows only the JPAC flag, but the arrow and the submenu
                // visibility also respond to the Accounting Entry flag, so landing on an
                // accounting page reveals the parent menu too.
                AddMenuHeader(builder, 16, "expandable-menu-header " + (isJPACMenuExpanded ? "open" : ""), ToggleJPACMenu,
                    isJPACMenuExpanded || isAccountingEntryMenuExpanded, "\u00A0" + SharedLocalizer["JPAC"].Value);

                builder.OpenElement(17, "ul");
                // Collapsing only switches the d-block and d-none classes; the submenu stays in
                // the render tree.
                builder.AddAttribute(18, "class", "nav flex-column submenu " + (isJPACMenuExpanded || isAccountingEntryMenuExpanded ? "d-block" : "d-none"));
                builder.AddAttribute(19, CssScope);

                AddNavItem(builder, 20, "nav-item submenu-item", $"{jpacUri}project/{Layout?.ProjectId}/wbs", NavLinkMatch.Prefix, IconLabel("fa-list-check", "WBS"));
                AddNavItem(builder, 21, "nav-item submenu-item", $"{jpacUri}project/{Layout?.ProjectId}/wbschanges", NavLinkMatch.Prefix, IconLabel("fa-list-check", "WBS Changes"));
                AddNavItem(builder, 22, "nav-item submenu-item", $"{jpacUri}project/{Layout?.ProjectId}/summarysheet", NavLinkMatch.Prefix, IconLabel("fa-list-check", "Summary Sheet"));

                // Accounting Entry is a second expandable group nested inside the JPAC list.
                builder.OpenElement(23, "li");
                builder.AddAttribute(24, "class", "nav-item");
                builder.AddAttribute(25, CssScope);
                AddMenuHeader(builder, 26, "expandable-menu-header", ToggleAccountingEntryMenu,
                    isAccountingEntryMenuExpanded, "\u00A0Accounting Entry");

                builder.OpenElement(27, "ul");
                builder.AddAttribute(28, "class", "nav flex-column submenu " + (isAccountingEntryMenuExpanded ? "d-block" : "d-none"));
                builder.AddAttribute(29, CssScope);
                AddNavItem(builder, 30, "nav-item submenu-item", $"{jpacUri}project/{Layout?.ProjectId}/accountinghours", NavLinkMatch.Prefix, IconLabel("fa-list-check", "Accounting Hours"));
                AddNavItem(builder, 31, "nav-item submenu-item", $"{jpacUri}project/{Layout?.ProjectId}/compositerate", NavLinkMatch.Prefix, IconLabel("fa-list-check", "Composite Rate"));
                // Closes the Accounting Entry ul and then its li.
                builder.CloseElement();
                builder.CloseElement();

                AddNavItem(builder, 32, "nav-item submenu-item", $"{jpacUri}project/{Layout?.ProjectId}/percentcomplete", NavLinkMatch.Prefix, IconLabel("fa-list-check", "Percent Complete"));

                // AuthorizeView renders its child only for users who satisfy the policy; the child
                // writes into its own builder, so its sequence numbers restart at 0.
                builder.OpenComponent<AuthorizeView>(33);
                builder.AddAttribute(34, "Policy", productivityDifferntialChartPolicy);
                builder.AddAttribute(35, "ChildContent", (RenderFragment<AuthenticationState>)(context => inner =>
                    AddNavItem(inner, 0, "nav-item submenu-item", $"{jpacUri}project/{Layout?.ProjectId}/productivitydifferential", NavLinkMatch.Prefix, IconLabel("fa-list-check", "Productivity Differential"))));
                builder.CloseComponent();

                builder.OpenComponent<AuthorizeView>(36);
                builder.AddAttribute(37, "Policy", laborCodeDifferentialChartPolicy);
                builder.AddAttribute(38, "ChildContent", (RenderFragment<AuthenticationState>)(context => inner =>
                    AddNavItem(inner, 0, "nav-item submenu-item", $"{jpacUri}project/{Layout?.ProjectId}/laborcodedifferential", NavLinkMatch.Prefix, IconLabel("fa-list-check", "Labor Code Differential"))));
                builder.CloseComponent();

                // Closes the JPAC submenu ul and then the JPAC li.
                builder.CloseElement();
                builder.CloseElement();
            }

            // The TPAC review link depends only on the status list, not on any module setting.
            if (Layout.Dto != null && Statuses.TPACStatuses.Contains(Layout.Dto.ProjectStatusTypeId))
            {
                AddNavItem(builder, 39, "nav-item", $"{tpacUri}project/{Layout?.ProjectId}/SinglePointOfReviews", null,
                    IconLabel("fa-money-bill", SharedLocalizer["TPAC"].Value + " " + SharedLocalizer["SPR"].Value));
            }

            // Closes the outer ul and div opened at the start.
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The region scopes the inner sequence numbers 0 to 7 to this call, so they cannot clash
        /// with the caller's numbers, provided each call site passes a distinct sequence.
        /// </summary>
        private static void AddNavItem(RenderTreeBuilder builder, int sequence, string itemClass, string href, NavLinkMatch? match, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", itemClass);
            builder.AddAttribute(2, CssScope);
            builder.OpenComponent<NavLink>(3);
            builder.AddAttribute(4, "class", "nav-link");
            builder.AddAttribute(5, "href", href);
            // The Match attribute is omitted when no value is given, so NavLink's own default
            // applies.
            if (match.HasValue)
            {
                builder.AddAttribute(6, "Match", match.Value);
            }
            builder.AddAttribute(7, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The div gets role "button" and tabindex 0 so it is exposed and focusable as a control;
        /// the callback is created with this component as receiver, so the component re-renders
        /// after the toggle runs.
        /// </summary>
        private void AddMenuHeader(RenderTreeBuilder builder, int sequence, string headerClass, Action toggle, bool expanded, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", headerClass);
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, toggle));
            builder.AddAttribute(3, "role", "button");
            builder.AddAttribute(4, "tabindex", "0");
            builder.AddAttribute(5, CssScope);
            builder.OpenElement(6, "i");
            // The arrow points down when expanded and right when collapsed.
            builder.AddAttribute(7, "class", "fa-fw fa-solid " + (expanded ? "fa-angle-down" : "fa-angle-right"));
            builder.AddAttribute(8, CssScope);
            builder.CloseElement();
            builder.AddContent(9, " ");
            builder.OpenElement(10, "span");
            // Bootstrap's d-none d-sm-inline hides the text below the small breakpoint, leaving
            // only the icon.
            builder.AddAttribute(11, "class", "d-none d-sm-inline");
            builder.AddAttribute(12, CssScope);
            builder.AddContent(13, text);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns a deferred fragment that captures icon and text and is rendered later inside
        /// each NavLink's ChildContent.
        /// </summary>
        private static RenderFragment IconLabel(string icon, string text) => builder =>
        {
            builder.OpenElement(0, "i");
            builder.AddAttribute(1, "class", "fa-fw fa-solid " + icon);
            builder.AddAttribute(2, CssScope);
            builder.AddContent(3, "\u00A0");
            builder.CloseElement();
            builder.AddContent(4, " ");
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "d-none d-sm-inline");
            builder.AddAttribute(7, CssScope);
            builder.AddContent(8, "\u00A0 " + text);
            builder.CloseElement();
        };

        /// <summary>
        /// No explicit StateHasChanged is needed, because the click EventCallback re-renders the
        /// receiver.
        /// </summary>
        private void ToggleJPACMenu()
        {
            isJPACMenuExpanded = !isJPACMenuExpanded; // Toggle the state
        }

        private void ToggleAccountingEntryMenu()
        {
            isAccountingEntryMenuExpanded = !isAccountingEntryMenuExpanded; // Toggle the state
        }
        /// <summary>
        /// Runs once per instance, so the URL-based expansion applies only to the page on which the
        /// menu was first created; since both flags start false, each toggle here opens its
        /// submenu.
        /// </summary>
        protected override void OnInitialized()
        {
            coreUri = configuration.GetValue<string>("CoreUri");
            pnbUri = configuration.GetValue<string>("PnBUri");
            tpacUri = configuration.GetValue<string>("TPACUri");
            jpacUri = configuration.GetValue<string>("JPACUri");

            // Check if the current URL contains the jpacUri or if jpac-menu should be expanded initially
            if (navigationManager.Uri.Contains(jpacUri + "project/"))
            {
                // Ensure the parent menu is visible by toggling the submenu open
                ToggleJPACMenu();
            }
            // Keep the submenu open if we are on one of the sub-pages
            if (navigationManager.Uri.Contains("accountinghours") || navigationManager.Uri.Contains("compositerate"))
            {
                // Matches these substrings anywhere in the current URL.
                ToggleAccountingEntryMenu();
            }
        }

        /// <summary>
        /// The subscription is deferred to here because the cascaded Layout is available once
        /// parameters are set.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (firstLoad)
            {
                Layout.ProjectIdUpdated += LayoutProjectIdUpdated;
                Layout.DtoUpdated += LayoutDtoUpdated;
                firstLoad = false;
            }
        }

        /// <summary>
        /// Re-renders when the layout's project id changes, so every href picks up the new id.
        /// </summary>
        private void LayoutProjectIdUpdated()
        {
            // This forces blazor to rebuild this component
            StateHasChanged();
        }

        /// <summary>
        /// Re-renders when the layout's project data changes, so the status-dependent links are
        /// re-evaluated.
        /// </summary>
        private void LayoutDtoUpdated()
        {
            // This forces blazor to rebuild this component
            StateHasChanged();
        }

        /// <summary>
        /// Explicit implementation that removes both handlers, so the layout no longer holds a
        /// reference to this component once it is removed.
        /// </summary>
        void IDisposable.Dispose()
        {
            Layout.ProjectIdUpdated -= LayoutProjectIdUpdated;
            Layout.DtoUpdated -= LayoutDtoUpdated;
        }
    }
}
