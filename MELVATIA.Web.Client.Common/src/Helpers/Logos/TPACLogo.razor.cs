/*
 * Renders the TPAC logo as an image from the library's static content. Its tooltip uses a
 * localized source name, and a CSS class is added for the line-item size.
 */
using MELVATIA.Web.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MELVATIA.Web.Client.Common.Enums;

namespace MELVATIA.Web.Client.Common.Helpers.Logos
{
    public class TPACLogo : ComponentBase
    {
        [Inject] IStringLocalizer<MELVATIA.Common.Resources.SharedResource> SharedLocalizer { get; set; }
        [Parameter] public LogoSizeEnum LogoSize { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "src", "/_content/MELVATIA.Web.Client.Common/TPAC_Logo.png");
            builder.AddAttribute(2, "alt", "TPAC logo");
            builder.AddAttribute(3, "class", "img-fluid " + GetLogoCSS());
            // Looks up the "TPAC" entry in the shared resources, so the tooltip follows the
            // current culture.
            builder.AddAttribute(4, "title", "Sourced from " + SharedLocalizer["TPAC"].Value);
            builder.CloseElement();
        }

        /// <summary>
        /// Only LineItem maps to a class. Every other size returns null, which leaves the class
        /// attribute as "img-fluid " with a trailing space.
        /// </summary>
        private string GetLogoCSS()
        {
            if (LogoSize == LogoSizeEnum.LineItem)
                return "logo-line-item";

            return null;
        }
    }
}
