/*
 * Starts the WebAssembly client: it mounts App at the #app element, registers the services the
 * pages use, then runs the host. ExampleAuthenticationStateProvider is registered once and also
 * exposed as AuthenticationStateProvider through a factory, so both resolve to the same scoped
 * instance. Each PoliciesEnum value becomes a named policy with a single PolicyRequired
 * requirement, and PolicyChecker is registered as an authorization handler.
 */
using Blazored.Modal;
using Blazored.Toast;
using FluentValidation;
using MELVATIA.Common.Enums;
using MELVATIA.Example;
using MELVATIA.Infrastructure.UserIdentity;
using MELVATIA.Web.Client.Common.Modals;
using MELVATIA.Web.Client.Common.Services;
using MELVATIA.Web.Common;
using MELVATIA.Web.Common.UserIdentity.Policies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");

var services = builder.Services;
// The API stand-in serves this app, so the API is at the app's own origin.
services.AddScoped(_ => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
services.AddScoped<CommonAuthorizedClient>();
services.AddScoped<UserPermissionService>();
services.AddScoped<ExampleAuthenticationStateProvider>();
services.AddScoped<AuthenticationStateProvider>(sp => sp.GetRequiredService<ExampleAuthenticationStateProvider>());
services.AddAuthorizationCore(options =>
{
    foreach (var policy in Enum.GetValues<PoliciesEnum>())
    {
        // A policy is looked up by the enum member's name, so code that names a policy must use
        // exactly that text.
        options.AddPolicy(policy.ToString(), p => p.Requirements.Add(new PolicyRequired(policy)));
    }
});
services.AddScoped<IAuthorizationHandler, PolicyChecker>();
services.AddBlazoredModal();
services.AddBlazoredToast();
services.AddLocalization();
services.AddValidatorsFromAssemblyContaining<ContractReviewDialog>();
FluentValidationHelpers.SetupDisplayNameResolver();

await builder.Build().RunAsync();
