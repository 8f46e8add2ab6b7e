/*
 * When Value is true, it shows a small red Font Awesome circle, spaced left, beside an input; the
 * markup is inserted raw. Otherwise it renders nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace MELVATIA.Web.Client.Common.UnsavedChangesNotification
{
    public class InputUnsavedChangesNotifcation : ComponentBase
    {
        [Parameter] public bool Value { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Value)
            {
                builder.AddMarkupContent(0, "<small class=\"ms-1 fas fa-circle text-danger\"></small>");
            }
        }
    }
}
