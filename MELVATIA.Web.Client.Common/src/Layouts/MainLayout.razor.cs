/*
 * Lays out every page in a fixed order: the top navigation menu, then a main element holding the
 * routed page Body, then the footer, then a Blazored toast host. Toasts appear top right with a
 * progress bar, a timeout of 7 and Font Awesome icons per level.
 */
namespace MELVATIA.Web.Client.Common.Layouts
{
    using Blazored.Toast;
    using Blazored.Toast.Configuration;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;

    public class MainLayout : LayoutComponentBase
    {
        private const string ScopeAttribute = "b-3326ttofc9";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<NavMenu>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\n\n");

            builder.OpenElement(2, "main");
            builder.AddAttribute(3, "class", "container-fluid body-content");
            // Adds the attribute name with no value, so the element carries the same marker
            // attribute as the layout's other elements.
            builder.AddAttribute(4, ScopeAttribute);
            builder.AddContent(5, Body);
            builder.CloseElement();
            builder.AddMarkupContent(6, "\n\n");

            builder.OpenComponent<Footer>(7);
            builder.CloseComponent();
            builder.AddMarkupContent(8, "\n");

            // Hosting the toast container here lets any page under this layout show toasts.
            builder.OpenComponent<BlazoredToasts>(9);
            builder.AddAttribute(10, "Position", ToastPosition.TopRight);
            builder.AddAttribute(11, "ShowProgressBar", true);
            builder.AddAttribute(12, "IconType", IconType.FontAwesome);
            builder.AddAttribute(13, "SuccessIcon", "fa fa-thumbs-up");
            builder.AddAttribute(14, "InfoIcon", "fa fa-info");
            builder.AddAttribute(15, "ErrorIcon", "fa fa-bug");
            builder.AddAttribute(16, "WarningIcon", "fa fa-triangle-exclamation");
            builder.AddAttribute(17, "Timeout", 7);
            builder.CloseComponent();
        }
    }
}
