/*
 * Builds the navbar's right-hand list of items. A project-search button appears only when the
 * user's company id is above zero, and a feedback button always appears. After them comes an
 * AuthorizeView, which shows either a profile dropdown with a log-out entry or a log-in link. The
 * user's claims are rebuilt from the cascaded authentication state each time parameters are set.
 * The dropdown's visibility lives in one flag: a click flips it, and losing focus resets it after
 * a delay. Both buttons open Blazored modals.
 */
namespace MELVATIA.Web.Client.Common.Layouts;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.Web;
using Blazored.Modal;
using Blazored.Modal.Services;
using MELVATIA.Web.Common.UserIdentity;

public class LoginDisplay : ComponentBase
{
    // used in RenderTree
    private UserClaimBuilder userInfo = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers are fixed literals so the renderer can match frames between
        // renders. When the search button is skipped, its numbers 2–8 are simply absent, and the
        // remaining frames keep their numbers.
        builder.OpenElement(0, "ul");
        builder.AddAttribute(1, "class", "navbar-nav");

        // A null userInfo or a CompanyId of zero or less hides the search button. For example,
        // CompanyId 0 gives 0 > 0, which is false.
        if ((userInfo?.CompanyId ?? 0) > 0)
        {
            builder.OpenElement(2, "li");
            builder.AddAttribute(3, "class", "align-self-md-center");
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "class", "btn btn-outline-primary nav-item mt-1 mt-md-0 me-1");
            // Passing this as the receiver makes the component re-render once the handler's task
            // finishes.
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ProjectSearchToggle));
            builder.AddAttribute(7, "type", "button");
            builder.AddMarkupContent(8, "<i class=\"fa-solid fa-magnifying-glass\"></i>");
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(9, "li");
        builder.AddAttribute(10, "class", "align-self-md-center");
        builder.OpenElement(11, "button");
        builder.AddAttribute(12, "class", "btn btn-primary nav-item mt-1 mt-md-0 me-1");
        builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FeedbackModal));
        builder.AddAttribute(14, "type", "button");
        builder.AddMarkupContent(15, "<i class=\"fa-solid fa-lightbulb\"></i> Submit Your Ideas\n        ");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(16, "\n    ");

        // AuthorizeView calls this fragment with its own authentication state as context. Its
        // frames use sequence numbers 19–39, between the AuthorizeView's attribute numbers 18 and
        // 40.
        RenderFragment<AuthenticationState> authorized = context => inner =>
        {
            inner.OpenElement(19, "li");
            inner.AddAttribute(20, "class", "nav-item");
            inner.OpenElement(21, "a");
            inner.AddAttribute(22, "class", "nav-link dropdown-toggle");
            inner.AddAttribute(23, "href", "javascript:void(0)");
            inner.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleProfileMenu));
            // Losing focus goes through OutFocus, which closes the menu only after a delay, so a
            // click on a menu entry still lands first.
            inner.AddAttribute(25, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, OutFocus));
            // The badge shows only when CompanyId differs from CompanyIdOriginal. It displays
            // CompanyName followed by a line break.
            if (userInfo != null && userInfo.CompanyId != userInfo.CompanyIdOriginal)
            {
                inner.OpenElement(26, "span");
                inner.AddAttribute(27, "class", "badge rounded-pill bg-warning text-dark");
                inner.AddContent(28, userInfo.CompanyName);
                inner.CloseElement();
                inner.AddMarkupContent(29, "\n                        <br>");
            }
            // The shown name comes from the AuthorizeView context rather than userInfo. The
            // null-forgiving operator assumes the authorized branch always has an Identity.
            inner.AddContent(30, context.User.Identity!.Name);
            inner.CloseElement();
            inner.AddMarkupContent(31, "\n                ");
            inner.OpenElement(32, "ul");
            // While collapsed, profileCss is null and the class ends with a trailing space. When
            // expanded, "show" is appended.
            inner.AddAttribute(33, "class", "dropdown-menu dropdown-menu-end " + profileCss);
            inner.AddAttribute(34, "aria-labelledby", "profileLink");
            inner.OpenElement(35, "li");
            inner.OpenElement(36, "button");
            inner.AddAttribute(37, "class", "dropdown-item");
            inner.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BeginSignOut));
            inner.AddMarkupContent(39, "<i class=\"fas fa-sign-out-alt fa-fw\"></i> Log out");
            inner.CloseElement();
            inner.CloseElement();
            inner.CloseElement();
            inner.CloseElement();
        };

        RenderFragment<AuthenticationState> notAuthorized = context => inner =>
        {
            inner.AddMarkupContent(41, "<li class=\"nav-item\"><a href=\"authentication/login\" class=\"nav-link\"><i class=\"fas fa-sign-in-alt fa-fw\"></i> Log in</a></li>");
        };

        builder.OpenComponent<AuthorizeView>(17);
        builder.AddAttribute(18, "Authorized", authorized);
        builder.AddAttribute(40, "NotAuthorized", notAuthorized);
        builder.CloseComponent();
        builder.CloseElement();
    }

    [CascadingParameter]
    private Task<AuthenticationState> authenticationStateTask { get; set; } = default!;

    /// <summary>
    /// Runs on every parameter update, so claim changes appear the next time parameters are set.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        var state = await authenticationStateTask;
        userInfo = new UserClaimBuilder(state.User);
    }

    [Inject]
    private IModalService modalService { get; set; } = default!;

    [Inject]
    private NavigationManager Navigation { get; set; } = default!;

    private async Task BeginSignOut(MouseEventArgs args)
    {
        // Hands sign-out to the authentication library's logout route instead of clearing state
        // here.
        Navigation.NavigateToLogout("authentication/logout");
    }

    /// <summary>
    /// Starts true, so the menu is hidden on first render.
    /// </summary>
    private bool collapseProfileMenu = true;

    private string? profileCss => collapseProfileMenu ? null : "show";

    private void ToggleProfileMenu()
    {
        collapseProfileMenu = !collapseProfileMenu;
    }

    private async Task OutFocus()
    {
        // delay to make sure hyperlinks are triggered, and then hide (enables intuitive direct hyperlinking)
        await Task.Delay(Constants.FocusOutDelayMS);

        // Because this runs through an EventCallback, the component re-renders afterwards and the
        // "show" class is dropped.
        collapseProfileMenu = true;
    }

    private async Task FeedbackModal()
    {
        ModalOptions options = new ModalOptions() { DisableBackgroundCancel = true, UseCustomLayout = true };
        // Awaiting Result keeps this handler pending until the dialog closes. A backdrop click
        // cannot dismiss this dialog.
        await modalService.Show<MELVATIA.Web.Client.Common.Modals.FeedbackDialog>("Submit Ideas", options).Result;
    }

    private async Task ProjectSearchToggle()
    {
        ModalOptions options = new ModalOptions()
        {
            DisableBackgroundCancel = false,
            UseCustomLayout = true,
        };
        // No title is passed. Unlike the feedback dialog, this modal can be cancelled by clicking
        // the backdrop.
        await modalService.Show<Helpers.ProjectSearch>(string.Empty, options).Result;
    }
}
