/*
 * Drives a Blazor navigation menu: it reads the cascaded authentication state, builds user claims
 * and derives flags from the user's policies. It also tracks the open or closed state of three
 * dropdowns and of the collapsible menu. A LocationChanged handler, attached in OnInitialized and
 * detached in Dispose, resets all of them after each navigation. The CSS properties mark sections
 * "active" by case-insensitive substring matches on the current URI. It also opens a
 * project-creation modal and writes its outcome to the console.
 */
using System;
using System.Threading.Tasks;
using Blazored.Modal;
using Blazored.Modal.Services;
using MELVATIA.Web.Client.Common.Modals;
using MELVATIA.Web.Common.UserIdentity;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Configuration;

namespace MELVATIA.Web.Client.Common.Layouts;

public partial class NavMenu : ComponentBase, IDisposable
{
    #region Permission Checks

    /// <summary>
    /// Dropdown flags are flipped by the Toggle methods and cleared by the OutFocus methods after a
    /// delay. LocationChanged also clears them on every navigation.
    /// </summary>
    private bool  expandReports;
    private bool  expandContacts;
    private bool  expandAdmin;
    /// <summary>
    /// Stays false until OnParametersSetAsync first completes. It is then the OR of the company and
    /// system administration flags.
    /// </summary>
    private bool  administrationPolicies = false;
    private bool  companyAdminPolicies   = false;
    /// <summary>
    /// Each constant's text matches the name of a UserPolicies property tested in
    /// OnParametersSetAsync.
    /// </summary>
    private const string companyPagePolicies              = "CompanyView";
    private const string subsidiaryPagePolicies           = "SubsidiaryView";
    private const string divisionPagePolicies             = "DivisionView";
    private const string usersPagePolicies                = "UserView";
    private const string changeOrderStatusesPagePolicies  = "ChangeLogStatusTypeView";
    private const string costCodesPagePolicies            = "CostCodeView";
    private const string workTypePagePolicies             = "WorkTypeView";
    private const string bidLostReasonsPagePolicies       = "BidLostReasonsView";
    private const string laborCodesPagePolicies       = "LaborCodeView";

    private bool  systemAdministrationPolicies = false;
    private const string companiesPagePolicies       = "CompanyAdd";
    private const string systemUsersPagePolicies     = "SystemAdminsView";
    
    [CascadingParameter]
    private Task<AuthenticationState>? authenticationStateTask { get; set; }

    /// <summary>
    /// Runs after each parameter update, so the flags are recomputed whenever the cascaded state
    /// changes. It needs an ancestor that cascades the authentication state task.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        var state = await authenticationStateTask;
        userInfo = new UserClaimBuilder(state.User);

        // A user holding only LaborCodeView gets true here, and so also gets
        // administrationPolicies true.
        companyAdminPolicies = userInfo.UserPolicies.CompanyView ||
                               userInfo.UserPolicies.SubsidiaryView ||
                               userInfo.UserPolicies.DivisionView ||
                               userInfo.UserPolicies.UserView ||
                               userInfo.UserPolicies.WorkTypeView ||
                               userInfo.UserPolicies.CostCodeView ||
                               userInfo.UserPolicies.ChangeLogStatusTypeView ||
                               userInfo.UserPolicies.LaborCodeView ||
                               userInfo.UserPolicies.BidLostReasonsView;
        systemAdministrationPolicies = userInfo.UserPolicies.CompanyAdd ||
                                       userInfo.UserPolicies.SystemAdminsView;
        
        administrationPolicies = companyAdminPolicies || systemAdministrationPolicies;
    }

    #endregion

    #region Inject
    [Inject] private IConfiguration configuration { get; set; }= default!;
    [Inject] private IModalService  modalService { get; set; }   = default!;

    #endregion

    /// <summary>
    /// Stays null until OnParametersSetAsync has run at least once.
    /// </summary>
    private UserClaimBuilder? userInfo;
    [Inject]private NavigationManager navigationManager { get; set; } = default!;
    private string? coreUri;
    private string? pnbUri;

    protected override void OnInitialized()
    {
        // GetValue returns null when the key is absent, which is why both URI fields are nullable.
        coreUri = configuration.GetValue<string>("CoreUri");
        pnbUri = configuration.GetValue<string>("PnBUri");
        // This subscription must be removed in Dispose, or the navigation manager keeps calling
        // into a discarded component.
        navigationManager.LocationChanged += LocationChanged;
    }

    public void Dispose()
    {
        navigationManager.LocationChanged -= LocationChanged;
    }

    /// <summary>
    /// The event comes from the router and not from a UI handler of this component, so
    /// StateHasChanged is needed to re-render the closed menus.
    /// </summary>
    private void LocationChanged(object? sender, LocationChangedEventArgs e)
    {
        expandReports = false;
        expandContacts = false;
        expandAdmin = false;
        collapseNavMenu = true;
        StateHasChanged();
    }

    private bool collapseNavMenu = true;

    /// <summary>
    /// When collapsed this yields null, and Blazor then leaves the class attribute out entirely.
    /// </summary>
    private string? NavMenuCssClass =>
        collapseNavMenu == false ? "show" : null;

    /// <summary>
    /// Matches anywhere in the full URI, ignoring case, so "/Reports/x" also counts.
    /// </summary>
    private string ReportMenuCss =>
        navigationManager.Uri.Contains("/reports/", StringComparison.InvariantCultureIgnoreCase) == false
            ? ""
            : "active";

    private string ContactMenuCss
    {
        get
        {
            // Both singular and plural forms are listed, so list pages and detail pages both
            // highlight Contacts.
            var contactUrl = navigationManager.Uri.Contains("/contacts/people", StringComparison.InvariantCultureIgnoreCase) ||
                             navigationManager.Uri.Contains("/contacts/person", StringComparison.InvariantCultureIgnoreCase) ||
                             navigationManager.Uri.Contains("/contacts/companies", StringComparison.InvariantCultureIgnoreCase) ||
                             navigationManager.Uri.Contains("/contacts/company", StringComparison.InvariantCultureIgnoreCase);

            return contactUrl ? "active" : "";
        }
    }

    private string AdministrationMenuCss
    {
        get
        {
            // These short fragments also match contact URLs. For example, "/contacts/company/5"
            // contains "/company", which is why the check below defers to ContactMenuCss.
            var administrationUrl = navigationManager.Uri.Contains("/company", StringComparison.InvariantCultureIgnoreCase) ||
                                    navigationManager.Uri.Contains("/companies", StringComparison.InvariantCultureIgnoreCase) ||
                                    navigationManager.Uri.Contains("/subsidiaries", StringComparison.InvariantCultureIgnoreCase) ||
                                    navigationManager.Uri.Contains("/divisions", StringComparison.InvariantCultureIgnoreCase) ||
                                    navigationManager.Uri.Contains("/users", StringComparison.InvariantCultureIgnoreCase) ||
                                    navigationManager.Uri.Contains("/changeorderstatuses", StringComparison.InvariantCultureIgnoreCase) ||
                                    navigationManager.Uri.Contains("/costcodes", StringComparison.InvariantCultureIgnoreCase) ||
                                    navigationManager.Uri.Contains("/laborcodes", StringComparison.InvariantCultureIgnoreCase) ||
                                    navigationManager.Uri.Contains("/worktype", StringComparison.InvariantCultureIgnoreCase) ||
                                    navigationManager.Uri.Contains("/systemusers", StringComparison.InvariantCultureIgnoreCase) ||
                                    navigationManager.Uri.Contains("/bidlostreasons", StringComparison.InvariantCultureIgnoreCase);

            // With "/contacts/companies", administrationUrl is true but ContactMenuCss is
            // "active", so this returns "" and only one section is highlighted.
            if (administrationUrl && ContactMenuCss != "active")
            {
                return "active";
            }

            return "";
        }
    }
    
    /// <summary>
    /// The delay keeps the dropdown open for FocusOutDelayMS after focus leaves, so a click on one
    /// of its items can still be handled before the list closes.
    /// </summary>
    private async Task OutFocusReports()
    {
        await Task.Delay(Constants.FocusOutDelayMS);
        expandReports = false;
    }

    private async Task OutFocusContacts()
    {
        await Task.Delay(Constants.FocusOutDelayMS);
        expandContacts = false;
    }

    private async Task OutFocusAdministration()
    {
        await Task.Delay(Constants.FocusOutDelayMS);
        expandAdmin = false;
    }

    /// <summary>
    /// ToggleNavMenu starts from collapseNavMenu = true, so the first call expands the menu.
    /// </summary>
    private void ToggleNavMenu()
    {
        collapseNavMenu = !collapseNavMenu;
    }

    private void ToggleReports()
    {
        expandReports = !expandReports;
    }

    private void ToggleContacts()
    {
        expandContacts = !expandContacts;
    }

    private void ToggleAdmin()
    {
        expandAdmin = !expandAdmin;
    }

    private async Task ShowProjectModal()
    {
        // With DisableBackgroundCancel set, a click outside the dialog does not close it.
        var options = new ModalOptions
        {
            DisableBackgroundCancel = true,
            UseCustomLayout = true
        };

        var modal = modalService.Show<NewProjectDialog>("Create Project", options);

        // Suspends until the dialog is closed, either by cancelling it or by returning data.
        var result = await modal.Result;

        if (result.Cancelled)
        {
            Console.WriteLine("Modal was cancelled");
        }
        else
        {
            Console.WriteLine(result.Data);
        }
    }
}
