/*
 * Exercises components that call the API by rendering them with bUnit. Each test answers their
 * requests from route handlers on the Api double, then asserts on the rendered markup and on the
 * requests it recorded. RenderWithHost places a component beside a BlazoredModalHost, so any
 * dialog the component opens renders into the same fragment and can be found and clicked. Routes
 * are registered before rendering because the components request data as they first render. The
 * contract review tests share OpenContractReview, which registers the validator, signs in and
 * shows the dialog through IModalService. It returns the modal reference, whose Result completes
 * when the dialog closes.
 */
using System.Text.Json;
using Blazored.Modal;
using Blazored.Modal.Services;
using Bunit;
using Bunit.Rendering;
using FluentValidation;
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Infrastructure.Dtos.Gateway.ChangeLogs;
using MELVATIA.Infrastructure.Dtos.Projects;
using MELVATIA.Web.Client.Common.ChangeLogs;
using MELVATIA.Web.Client.Common.Layouts;
using MELVATIA.Web.Client.Common.Modals;
using MELVATIA.Web.Client.Common.Modals.Validators;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace MELVATIA.Tests.Services;

/// <summary>The client-backed jobs, through the components that call them and the modal host.</summary>
public class ClientJobTests : ApiTestContext
{
    /// <summary>
    /// Reads a recorded request body with the double's own serializer options, so property names
    /// match what the client sent.
    /// </summary>
    private static T Read<T>(string body) => JsonSerializer.Deserialize<T>(body, ApiDouble.Json)!;

    /// <summary>
    /// The modal host must sit in the same render tree as the component. Otherwise a dialog shown
    /// through IModalService has nowhere to render and its markup never appears in cut. The
    /// sequence numbers are fixed per position, as Blazor's render tree builder expects.
    /// </summary>
    private IRenderedComponent<ContainerFragment> RenderWithHost<T>(string? name = null, object? value = null) where T : IComponent =>
        Render(b =>
        {
            b.OpenComponent<T>(0);
            // The one optional parameter is added only when a name is given. For example,
            // RenderNotes passes "list" with the notes.
            if (name != null) { b.AddAttribute(1, name, value); }
            b.CloseComponent();
            b.OpenComponent<BlazoredModalHost>(2);
            b.CloseComponent();
        });

    [Fact]
    public void Footer_ShowsTheVersionAndListsAllInTheDialog()
    {
        // Two version entries are returned. The link is expected to show only the second as name,
        // " v" and number, while the dialog lists both.
        Api.Routes["GET api/footer"] = _ => ApiDouble.Ok(new FooterDto { Versions = [new() { Key = "API", VersionNumber = "3.0.2" }, new() { Key = "MELVATIA", VersionNumber = "2.4.1" }] });
        var cut = RenderWithHost<Footer>();

        // The footer loads its versions after the first render, so the assertion is retried until
        // the reply appears. The [style] attribute singles out the version link.
        cut.WaitForAssertion(() => Assert.Equal("MELVATIA v2.4.1", cut.Find("a.footer-link[style]").TextContent));
        cut.Find("a.footer-link[style]").Click();

        // A row's text joins its cells with no separator, hence "API3.0.2".
        Assert.Equal(["API3.0.2", "MELVATIA2.4.1"], cut.FindAll(".modal-body tr").Select(r => r.TextContent));
    }

    [Fact]
    public async Task SideBarLayout_SetProjectId_LoadsTheHeader()
    {
        Api.Routes["GET api/projects/5/header"] = _ => ApiDouble.Ok(new ProjectHeaderDto
        {
            ProjectId = 5, Name = "Harbor Medical Center", Customer = new() { Name = "Harbor Health" }, ProjectNumber = "24-1001",
            ProjectStatusTypeId = ProjectStatusTypeEnum.Active, ProjectActions = [], IsAssigned = true,
        });
        // The layout starts read-only. After SetProjectId loads a header with IsAssigned true for
        // this signed-in permission, it is expected to become editable.
        SignIn("ProjectsAssignedAddEditDelete");
        var cut = Render<MainLayoutSideBarNav>();
        var layout = cut.Instance;
        Assert.True(layout.IsReadonly);

        // InvokeAsync runs SetProjectId on the renderer's dispatcher, as a UI callback would be.
        await cut.InvokeAsync(() => layout.SetProjectId(5));

        cut.WaitForAssertion(() => Assert.Contains("Harbor Medical Center", cut.Find(".header-container").TextContent));
        Assert.Contains("Project # 24-1001", cut.Find(".header-container").TextContent);
        Assert.False(layout.IsReadonly);
        // A recorded request is route, authorization header and body. This GET carries the
        // signed-in token "1" and an empty body.
        Assert.Contains(new ApiDouble.Sent("GET api/projects/5/header", "Bearer 1", ""), Api.Requests);

        // Zero clears Dto, and setting 5 again reloads it, so a project id of 0 means no project.
        await cut.InvokeAsync(() => layout.SetProjectId(0));
        Assert.Null(layout.Dto);
        await cut.InvokeAsync(() => layout.SetProjectId(5));
        Assert.Equal("Harbor Medical Center", layout.Dto?.Name);

        // A handler that throws lets the exception reach the caller through InvokeAsync instead of
        // becoming a default value.
        Api.Routes["GET api/projects/6/header"] = _ => throw new HttpRequestException("offline");
        await Assert.ThrowsAsync<HttpRequestException>(() => cut.InvokeAsync(() => layout.SetProjectId(6)));
    }

    [Fact]
    public void ProjectSearch_NavigatesToThePickedProject()
    {
        ProjectDashboardDto[] projects = [new() { Id = 1, Name = "Harbor Medical Center", CustomerName = "Harbor Health" }, new() { Id = 2, Name = "Depot Upgrade", CustomerName = "City Transit" }];
        // The handler filters by the posted SearchText ignoring case, so "depot" matches only
        // project 2.
        Api.Routes["POST api/projects/search"] = body => ApiDouble.Ok(projects.Where(p => p.Name.Contains(Read<ProjectSearchDto>(body).SearchText, StringComparison.OrdinalIgnoreCase)));
        SignIn();
        var cut = RenderWithHost<LoginDisplay>();

        // The outline button opens the search typeahead. Picking a result navigates and closes the
        // search, which the second wait checks by the typeahead vanishing.
        cut.Find("button.btn-outline-primary").Click();
        cut.Find("input.blazored-typeahead__input").Input("depot");
        cut.WaitForElement(".blazored-typeahead__result").Click();

        cut.WaitForAssertion(() => Assert.Equal("http://core/project/2", Services.GetRequiredService<NavigationManager>().Uri));
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".blazored-typeahead")));
    }

    /// <summary>
    /// Builds a fresh list on each call, so one test's edits never reach another. Ids 1001 and 1002
    /// are what the PUT and DELETE routes are keyed by.
    /// </summary>
    private static List<ChangeLogNoteDto> Notes() =>
    [
        new() { ChangeLogNoteId = 1001, Description = "Owner approved the fixture list.", AllowDelete = true, AuditFieldsDto = new() { CreatedByName = "Dana Reyes" } },
        new() { ChangeLogNoteId = 1002, Description = "Waiting on the panel schedule.", AllowDelete = true, AuditFieldsDto = new() { CreatedByName = "Omar Haddad" } },
    ];

    private IRenderedComponent<ContainerFragment> RenderNotes(List<ChangeLogNoteDto> notes) => RenderWithHost<ChangeLogNotesList>("list", notes);

    [Fact]
    public void NotesList_Edit_SavesTheTextThroughTheInputDialog()
    {
        Api.Routes["PUT api/change-log-notes/1001"] = _ => ApiDouble.Ok(1001);
        var cut = RenderNotes(Notes());

        // The first link button edits the first note, and the input dialog opens prefilled with
        // its description.
        cut.FindAll("button.btn-link")[0].Click();
        Assert.Equal("Owner approved the fixture list.", cut.Find("#input-dialog-text").GetAttribute("value"));
        cut.Find("#input-dialog-text").Input("Owner approved the revised list.");
        cut.Find(".modal-footer .btn-primary").Click();

        cut.WaitForAssertion(() => Assert.Contains("Owner approved the revised list.", cut.Markup));
        // The body is the new text serialized as a JSON string, not as a DTO, and it is the only
        // request made.
        Assert.Equal("\"Owner approved the revised list.\"", Api.Requests.Single().Body);
        Assert.Empty(cut.FindAll("#input-dialog-text"));
    }

    [Fact]
    public void NotesList_EditCancelledOrRejected_KeepsTheText()
    {
        var cut = RenderNotes(Notes());

        // Cancelling sends nothing and leaves the text unchanged.
        cut.FindAll("button.btn-link")[0].Click();
        cut.Find(".modal-footer .btn-outline-secondary").Click();
        Assert.Empty(Api.Requests);

        // No PUT route is registered here, so this confirmed save is rejected. The request is
        // still recorded, but the note keeps its old text and "Changed" is never shown.
        cut.FindAll("button.btn-link")[0].Click();
        cut.Find("#input-dialog-text").Input("Changed");
        cut.Find(".modal-footer .btn-primary").Click();

        cut.WaitForAssertion(() => Assert.Single(Api.Requests));
        Assert.Contains("Owner approved the fixture list.", cut.Markup);
        Assert.DoesNotContain("Changed", cut.Markup);
    }

    [Fact]
    public void NotesList_Delete_RemovesTheNoteAfterConfirming()
    {
        Api.Routes["DELETE api/change-log-notes/1002"] = _ => ApiDouble.Ok(1002);
        var cut = RenderNotes(Notes());

        // Index 1 is the second note's delete button, and the dialog's primary button confirms it.
        cut.FindAll("button.btn-danger")[1].Click();
        cut.Find(".modal-footer .btn-primary").Click();

        cut.WaitForAssertion(() => Assert.DoesNotContain("Waiting on the panel schedule.", cut.Markup));
        Assert.Contains("Owner approved the fixture list.", cut.Markup);
        Assert.Equal("DELETE api/change-log-notes/1002", Api.Requests.Single().Route);
    }

    /// <summary>
    /// CL-001 is Included with submitted price 16720 under work type 1, Electrical. CL-002 is
    /// Pending under work type 2, Mechanical. The summary therefore counts only the included item:
    /// Total Contract and Electrical are $16,720.00 and Mechanical is $0.00.
    /// </summary>
    private static ContractReviewPageDto ReviewPage() => new()
    {
        ProjectChangeLogsDto = new()
        {
            ProposalListDto = new(),
            ChangeLogs =
            [
                new() { ChangeLogId = 101, ChangeLogNumber = "CL-001", ProjectId = 1, Description = "Add emergency lighting", WorkTypeLookupId = 1, CurrentStatusLookupId = 3, CurrentStatus = ChangeLogStatusTypeEnum.Included, SubmittedPrice = 16720, EstimatedCost = 15200, ChangeLogCostCodes = [] },
                new() { ChangeLogId = 102, ChangeLogNumber = "CL-002", ProjectId = 1, Description = "Reroute chilled water", WorkTypeLookupId = 2, CurrentStatusLookupId = 1, CurrentStatus = ChangeLogStatusTypeEnum.Pending, SubmittedPrice = 10000, EstimatedCost = 9100, ChangeLogCostCodes = [] },
            ],
        },
        ChangeLogListDataDto = new()
        {
            ChangeLogStatusTypeLookups = [new() { ChangeLogStatusTypeLookupId = 1, ChangeLogStatusTypeId = ChangeLogStatusTypeEnum.Pending, Name = "Pending" }, new() { ChangeLogStatusTypeLookupId = 3, ChangeLogStatusTypeId = ChangeLogStatusTypeEnum.Included, Name = "Included" }],
            ChangeLogStatusTypeLookupsForSelection = [new() { Value = 1, Text = "Pending" }, new() { Value = 3, Text = "Included" }],
            ProjectTypes = [new() { WorkTypeLookupId = 1, Name = "Electrical" }, new() { WorkTypeLookupId = 2, Name = "Mechanical" }],
            ChangeOrders = [], Tags = [], ChangeLogReasons = [], ChangeLogImpacts = [], ChangeLogRequestedBys = [], CostCodes = [],
        },
        TPACProjectDto = new(),
        TPACProjectLists = new() { ScheduleTypes = [] },
    };

    private async Task<(IRenderedComponent<BlazoredModalHost>, IModalReference)> OpenContractReview()
    {
        // The dialog validates its page with a FluentValidation validator resolved from the
        // container, so it is registered before the dialog is shown.
        Services.AddScoped<IValidator<ContractReviewPageDto>, ContractReviewPageDtoValidator>();
        SignIn();
        var cut = Render<BlazoredModalHost>();
        var parameters = new ModalParameters();
        parameters.Add("ProjectId", 1);
        // The modal reference is returned so tests can await Result or check whether it has
        // completed.
        var modal = await cut.InvokeAsync(() => Services.GetRequiredService<IModalService>().Show<ContractReviewDialog>("Contract Review", parameters, new ModalOptions { UseCustomLayout = true }));
        return (cut, modal);
    }

    [Fact]
    public async Task ContractReview_LoadsAndSubmitsOnceAgreed()
    {
        var stored = ReviewPage();
        Api.Routes["GET api/projects/1/contract-review"] = _ => ApiDouble.Ok(stored);
        // The PUT handler replaces stored with the posted page, so the later assertions check what
        // the dialog actually sent.
        Api.Routes["PUT api/contract-review"] = body => ApiDouble.Ok(stored = Read<ContractReviewPageDto>(body));
        var (cut, modal) = await OpenContractReview();

        cut.WaitForElement("form");
        // Skip(1) drops the header row. Cells 0 and 5 are the label and the amount being checked.
        var rows = cut.Find(".financialcard").QuerySelectorAll("tr").Skip(1).Select(r => r.Children[0].TextContent + " " + r.Children[5].TextContent);
        Assert.Equal(["Total Contract $16,720.00", "Electrical $16,720.00", "Mechanical $0.00"], rows);
        // Submitting before ticking the agreement box shows the validation message and sends no
        // PUT.
        cut.Find("form").Submit();
        Assert.Contains("Please check the box to continue.", cut.Find(".validation-errors").TextContent);
        Assert.DoesNotContain(Api.Requests, r => r.Route == "PUT api/contract-review");

        cut.Find(".approval-box input[type=checkbox]").Change(true);
        cut.Find("form").Submit();

        // Result completes only when the dialog closes. The five-second bound keeps the test from
        // hanging if submission never finishes.
        var result = await modal.Result.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.False(result.Cancelled);
        Assert.True(stored.ReviewAndAgree);
        // Both change logs go back in their original order, not only the included one.
        Assert.Equal([101, 102], stored.ProjectChangeLogsDto.ChangeLogs.Select(x => x.ChangeLogId));
    }

    [Fact]
    public async Task ContractReview_ProjectNotFound_ShowsNoForm()
    {
        // A null page stands for a missing project: the dialog makes its one GET and renders no
        // form.
        Api.Routes["GET api/projects/1/contract-review"] = _ => ApiDouble.Ok(null!);
        var (cut, _) = await OpenContractReview();

        cut.WaitForAssertion(() => Assert.Single(Api.Requests));
        Assert.Empty(cut.FindAll("form"));
    }

    [Fact]
    public async Task ContractReview_WithoutIncludedItems_AlertsAndSendsNothing()
    {
        var page = ReviewPage();
        page.ReviewAndAgree = true;
        // Every change log is set to Pending, lookup 1, so nothing is included. ReviewAndAgree is
        // already true, so only the included-items rule can stop the submit.
        page.ProjectChangeLogsDto.ChangeLogs.ForEach(x => (x.CurrentStatus, x.CurrentStatusLookupId) = (ChangeLogStatusTypeEnum.Pending, 1));
        Api.Routes["GET api/projects/1/contract-review"] = _ => ApiDouble.Ok(page);
        var (cut, modal) = await OpenContractReview();

        cut.WaitForElement("form").Submit();

        Assert.Contains("You must include at least one item", cut.Markup);
        // Only the initial GET was sent, and the dialog stays open.
        Assert.Single(Api.Requests);
        Assert.False(modal.Result.IsCompleted);
    }
}
