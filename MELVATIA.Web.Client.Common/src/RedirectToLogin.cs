/*
 * On initialization, it navigates within the client app to the login page and passes the current
 * full URI, escaped, as returnUrl.
 */
using Microsoft.AspNetCore.Components;

namespace MELVATIA.Web.Client.Common
{
    public class RedirectToLogin : ComponentBase
    {
        [Inject]
        private NavigationManager Navigation { get; set; }

        protected override void OnInitialized()
        {
            Navigation.NavigateTo($"authentication/login?returnUrl={Uri.EscapeDataString(Navigation.Uri)}", forceLoad: false);
        }
    }
}
