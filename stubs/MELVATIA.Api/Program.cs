// Stands in for the MELVATIA back-end API: only the routes CommonAuthorizedClient calls, over an
// in-memory store loaded from a JSON seed file (setting "SeedFile"). It also serves the example app.
using MELVATIA.Api;
using MELVATIA.Infrastructure.Dtos;
using MELVATIA.Infrastructure.Dtos.Gateway.ChangeLogs;
using MELVATIA.Infrastructure.Dtos.Projects;
using Microsoft.AspNetCore.Mvc;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
var store = ApiStore.Load(Path.Combine(AppContext.BaseDirectory, builder.Configuration["SeedFile"]!));
var app = builder.Build();

// The example sends "Bearer <user id>" (its sign-in stand-in sets that token); no token, no answer.
string? Token(HttpContext context) =>
    context.Request.Headers.Authorization.ToString() is var auth && auth.StartsWith("Bearer ") && auth.Length > 7 ? auth[7..] : null;

app.Use(async (context, next) =>
{
    if (context.Request.Path.StartsWithSegments("/api") && Token(context) == null)
    {
        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
        return;
    }
    await next();
});

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();

IResult OkOrNotFound(object? value) => value == null ? Results.NotFound() : Results.Ok(value);

var api = app.MapGroup("/api");
api.MapGet("/footer", () => store.Footer);
api.MapGet("/projects/{projectId:int}/header", (int projectId, HttpContext c) => OkOrNotFound(store.GetHeader(projectId, Token(c)!)));
api.MapPost("/projects/search", (ProjectSearchDto dto) => store.Search(dto));
api.MapPost("/projects", (ProjectCreateDto dto, HttpContext c) => store.CreateProject(dto, Token(c)!));
api.MapGet("/projects/{projectId:int}/contract-review", (int projectId) => OkOrNotFound(store.GetContractReview(projectId)));
api.MapPut("/contract-review", (ContractReviewPageDto dto) => OkOrNotFound(store.SaveContractReview(dto)));
api.MapGet("/projects/{projectId:int}/change-logs/{changeLogId:int}/history", (int projectId, int changeLogId) => OkOrNotFound(store.GetHistory(projectId, changeLogId)));
api.MapPut("/change-log-notes/{id:int}", (int id, [FromBody] string text, HttpContext c) => OkOrNotFound(store.EditNote(id, text, Token(c)!)));
api.MapDelete("/change-log-notes/{id:int}", (int id) => OkOrNotFound(store.DeleteNote(id)));
api.MapPost("/feedback", (FeedbackDto dto) => store.AddFeedback(dto));

app.MapFallbackToFile("index.html");
app.Run();
