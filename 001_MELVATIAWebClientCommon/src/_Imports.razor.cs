using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Blazored.Modal;
using Blazored.FluentValidation;
using Blazored.Typeahead;
using MELVATIA.Web.Client.Common.Forms;
using MELVATIA.Web.Client.Common.SmartishTableHelpers;
using MELVATIA.Web.Client.Common.Modals;
using MELVATIA.Web.Client.Common.UnsavedChangesNotification;
using MELVATIA.Web.Client.Common.WPM;

namespace MELVATIA.Web.Client.Common
{
    /// <summary>
    /// Empty component; it only brings the namespace imports above into scope and renders nothing
    /// itself.
    /// </summary>
    public class _Imports: ComponentBase
    {
    }
}
