/*
 * Builds the site footer by hand with RenderTreeBuilder as three columns: company details with the
 * year and any non-production environment name, a fixed help block, and a version link that opens
 * a dialog. OnInitializedAsync fetches a FooterDto through the authorized client, and both the
 * version text and the dialog's Versions parameter read from it. Until that fetch completes, the
 * link shows only the localized label, and the dialog opens without versions. The injected
 * services are set by the framework before initialization, and the render method only reads state
 * the other members prepare.
 */
namespace MELVATIA.Web.Client.Common.Layouts;

using MELVATIA.Infrastructure.Dtos;
using MELVATIA.Web.Client.Common.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Localization;
using MELVATIA.Common.Resources;
using Blazored.Modal.Services;
using Blazored.Modal;
using Microsoft.AspNetCore.Components.Web;

/// <summary>
/// Footer with company details, the host environment name and the MELVATIA version, which opens a
/// dialog listing every version.
/// </summary>
public class Footer : ComponentBase
{
    /// <summary>
    /// Scoped-CSS marker placed on each element so the component's isolated styles match; it must
    /// agree with the generated stylesheet.
    /// </summary>
    private const string ScopeAttribute = "b-dk2fy3c8rb";

    /// <summary>
    /// The framework sets these injected properties after construction and before
    /// OnInitializedAsync, so they cannot be used from a constructor.
    /// </summary>
    [Inject]
    private CommonAuthorizedClient authorizedClient { get; set; } = default!;

    [Inject]
    private IWebAssemblyHostEnvironment hostEnv { get; set; } = default!;

    [Inject]
    private IStringLocalizer<SharedResource> SharedLocalizer { get; set; } = default!;

    [Inject]
    private IModalService modalService { get; set; } = default!;

    /// <summary>
    /// This is not a [Parameter]; only OnInitializedAsync assigns it, and despite default! it is
    /// null until the fetch returns.
    /// </summary>
    public FooterDto FooterDto { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Blazor diffs renders by these literal sequence numbers, so each call keeps its own
        // fixed, increasing number rather than one computed at runtime.
        builder.OpenElement(0, "footer");
        builder.AddAttribute(1, "class", "footer py-2 bg-light footer-font-size");
        // The name-only overload adds a true-valued attribute, which renders as a bare attribute
        // with no value.
        builder.AddAttribute(2, ScopeAttribute);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "container");
        builder.AddAttribute(5, ScopeAttribute);
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "row");
        builder.AddAttribute(8, ScopeAttribute);

        // company column
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "col align-self-center");
        builder.AddAttribute(11, ScopeAttribute);
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "row justify-content-center");
        builder.AddAttribute(14, ScopeAttribute);
        // Static markup carries the same scope attribute literally; change it together with
        // ScopeAttribute.
        builder.AddMarkupContent(15, "<div class=\"col-auto footer-logo align-self-center\" b-dk2fy3c8rb><img class=\"img-fluid\" src=\"/_content/MELVATIA.Web.Client.Common/mcalogo.png\" alt=\"VELRIVAN, Inc. logo\" b-dk2fy3c8rb></div>\n\n                    ");
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "col align-self-center");
        builder.AddAttribute(18, ScopeAttribute);
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, ScopeAttribute);
        builder.OpenElement(21, "span");
        builder.AddAttribute(22, ScopeAttribute);
        builder.AddContent(23, "© ");
        // The year comes from the client's local date and is re-read on every render.
        builder.AddContent(24, DateTime.Today.Year);
        builder.AddContent(25, " VELRIVAN, Inc.");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(26, "\n                        ");
        builder.AddMarkupContent(27, "<div b-dk2fy3c8rb><a href=\"https://maps.example/company-location\" class=\"footer-link\" target=\"_blank\" rel=\"noreferrer\" b-dk2fy3c8rb>\n                                100 Example Ave. Sample City, ST 00000\n                            </a></div>\n                        ");
        builder.AddMarkupContent(28, "<div b-dk2fy3c8rb><a href=\"http://www.company.example/\" target=\"_blank\" rel=\"noreferrer\" class=\"footer-link\" b-dk2fy3c8rb>\n                                www.company.example\n                            </a></div>\n                        ");
        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "text-danger environment-text");
        builder.AddAttribute(31, ScopeAttribute);
        // The environment name is shown for any environment except Production, matched
        // case-insensitively, so "Staging" shows in red and "production" shows nothing.
        builder.AddContent(32, string.Compare(hostEnv.Environment, "Production", true) != 0 ? hostEnv.Environment : "");
        // These four closes end, in order, the environment div, the text column, the inner row and
        // the company column.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(33, "\n            ");

        // help column
        builder.AddMarkupContent(34, "<div class=\"col align-self-center\" b-dk2fy3c8rb><div class=\"row justify-content-center\" b-dk2fy3c8rb><div class=\"col-auto align-self-center\" b-dk2fy3c8rb>\n                        Need Help?\n                    </div>\n                    <div class=\"col-auto align-self-center\" b-dk2fy3c8rb><div b-dk2fy3c8rb><a class=\"footer-link\" href=\"mailto: info@company.example\" b-dk2fy3c8rb><i class=\"fa-solid fa-envelope\" b-dk2fy3c8rb></i>\n                                info@company.example\n                            </a></div>\n                        <div b-dk2fy3c8rb><a class=\"footer-link\" href=\"tel:15550100100\" b-dk2fy3c8rb><i class=\"fa-solid fa-phone\" b-dk2fy3c8rb></i>\n                                +1 (555) 010-0100\n                            </a></div></div></div></div>\n            ");

        // version column
        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "col align-self-center");
        builder.AddAttribute(37, ScopeAttribute);
        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "row justify-content-center");
        builder.AddAttribute(40, ScopeAttribute);
        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "col-auto align-self-center");
        builder.AddAttribute(43, ScopeAttribute);
        builder.OpenElement(44, "a");
        builder.AddAttribute(45, "class", "footer-link");
        builder.AddAttribute(46, "style", "cursor: pointer;");
        // Passing this as the receiver makes the footer re-render once VersionsModal's task
        // completes.
        builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, VersionsModal));
        builder.AddAttribute(48, ScopeAttribute);
        // The localized string is written through its value; a missing resource key falls back to
        // the key text itself.
        builder.AddContent(49, SharedLocalizer["MELVATIA"]);
        builder.AddContent(50, " ");
        // A null here adds nothing, so the label is followed only by the space until a version is
        // known.
        builder.AddContent(51, GetMELVATIAVersionString());
        // These close the link, its column, the row and the version column; the final three close
        // the outer row, container and footer.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// FooterDto stays null until this request finishes, so the first render has no version text.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // The component renders once while this await is pending and again after it completes;
        // exceptions from GetFooter are not caught here.
        FooterDto = await authorizedClient.GetFooter();
    }

    /// <summary>
    /// Returns null rather than "v" while no MELVATIA version is known, so nothing is rendered.
    /// </summary>
    private string? GetMELVATIAVersionString()
    {
        // For a version number "2.3.1" this produces "v2.3.1".
        var version = GetMELVATIAVersion();
        if (version == null) { return null; }
        return $"v{version}";
    }

    /// <summary>
    /// Versions itself is not null-checked, and the key comparison uses string equality, so it is
    /// ordinal and case-sensitive: "melvatia" would not match.
    /// </summary>
    private string? GetMELVATIAVersion()
    {
        // Picks the first entry keyed "MELVATIA"; a null FooterDto or a missing key yields null.
        return FooterDto?.Versions.FirstOrDefault(v => v.Key == "MELVATIA")?.VersionNumber;
    }

    private async Task VersionsModal()
    {
        // A fresh parameter set is built on each click, so it reflects whatever FooterDto holds at
        // that moment.
        ModalParameters dialogInputs = new ModalParameters();
        // Without a loaded footer the dialog opens with no Versions parameter.
        if (FooterDto != null)
        {
            dialogInputs.Add("Versions", FooterDto.Versions);
        }

        // With a custom layout, Blazored.Modal renders the dialog component without its default
        // modal frame.
        ModalOptions versionModalOptions = new ModalOptions()
        {
            UseCustomLayout = true,
        };

        // Awaiting Result keeps this handler running until the dialog closes; the returned result
        // is discarded.
        await modalService.Show<MELVATIA.Web.Client.Common.Modals.ProjectVersionsDialog>("Project Versions", dialogInputs, versionModalOptions).Result;
    }
}
