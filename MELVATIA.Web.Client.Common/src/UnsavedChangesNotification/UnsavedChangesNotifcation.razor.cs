/*
 * When Value is true, it renders a heading with a red circle icon and bold "Unsaved changes",
 * styled as inline validation feedback. When false, it renders nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace MELVATIA.Web.Client.Common.UnsavedChangesNotification
{
    public class UnsavedChangesNotifcation : ComponentBase
    {
        [Parameter] public bool Value { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Value)
            {
                builder.AddMarkupContent(0, "<h6 class=\"invalid-feedback d-inline mt-2\"><span class=\"fas fa-circle text-danger\"></span>\n    <strong> Unsaved changes</strong></h6>");
            }
        }
    }
}
