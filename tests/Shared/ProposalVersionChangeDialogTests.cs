/*
 * Shows the proposal version change dialog through the modal service and checks what it lists, how
 * validation keeps it open and what it returns. Only proposal 1 is both Submitted and has changed
 * financials, and it is the only customer expected in the markup. The dialog edits that proposal
 * in place and closes with the same list object. The validator is registered in the constructor,
 * so each test's dialog can resolve it.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Bunit;
using FluentValidation;
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos.PnB.Proposals;
using MELVATIA.Web.Client.Common.Modals;
using MELVATIA.Web.Client.Common.Modals.Validators;
using Microsoft.Extensions.DependencyInjection;

namespace MELVATIA.Tests.Shared;

public class ProposalVersionChangeDialogTests : FormTestContext
{
    private readonly ProposalListDto proposals = new()
    {
        ProposalDtos =
        [
            new() { ProposalId = 1, CustomerName = "Acme", ProposalNumber = "PR-1", StatusTypeId = ProjectStatusTypeEnum.Submitted, FinancialsHaveChanged = true, IsPrimaryProposal = true, NewVersion = new() { TotalValue = 1200 }, CurrentVersion = new() { TotalValue = 1000 } },
            new() { ProposalId = 2, CustomerName = "Bolt", ProposalNumber = "PR-2", StatusTypeId = ProjectStatusTypeEnum.Submitted, FinancialsHaveChanged = false },
            new() { ProposalId = 3, CustomerName = "Cord", ProposalNumber = "PR-3", StatusTypeId = ProjectStatusTypeEnum.Draft, FinancialsHaveChanged = true },
        ],
    };

    public ProposalVersionChangeDialogTests()
    {
        Services.AddScoped<IValidator<ProposalListDto>, ProposalListDtoValidator>();
    }

    private (IRenderedComponent<BlazoredModalHost> Host, IModalReference Dialog) Open()
    {
        // The host renders the dialog; without it, Show has nowhere to draw.
        var host = Render<BlazoredModalHost>();
        var parameters = new ModalParameters();
        parameters.Add(nameof(ProposalVersionChangeDialog.ProposalList), proposals);
        // .Result waits for Show on the dispatcher. Show returns the modal reference at once, long
        // before the dialog closes.
        var dialog = host.InvokeAsync(() => Services.GetRequiredService<IModalService>()
            .Show<ProposalVersionChangeDialog>("Proposal Changes", parameters, new ModalOptions { UseCustomLayout = true })).Result;
        return (host, dialog);
    }

    [Fact]
    public void InvalidForm_ShowsMessagesBesideTheFieldsAndStaysOpen()
    {
        var (host, dialog) = Open();
        Assert.Equal("Proposal Changes", host.Find(".modal-title").TextContent);
        Assert.Contains("Acme", host.Markup);
        Assert.DoesNotContain("Bolt", host.Markup);
        Assert.DoesNotContain("Cord", host.Markup);

        // The untouched form fails three rules: the review checkbox reported in the summary, plus
        // revision name and bid due date messages shown beside their inputs.
        host.Find("form").Submit();

        Assert.Contains("Please check the box to confirm you reviewed the changes.", host.Find(".validation-errors").TextContent);
        var box = host.Find(".approval-box");
        // The ~ selector requires each message to be a later sibling of its own input.
        Assert.Equal(2, box.QuerySelectorAll(".validation-message").Length);
        Assert.NotNull(box.QuerySelector("input[id^=RevisionName] ~ .validation-message"));
        Assert.NotNull(box.QuerySelector("input[id^=BidDueDate] ~ .validation-message"));
        // An uncompleted Result and a single rendered modal mean a failed submit keeps the dialog
        // open.
        Assert.False(dialog.Result.IsCompleted);
        Assert.Single(host.FindAll(".modal"));
    }

    [Fact]
    public async Task ValidForm_ClosesWithTheReviewedList()
    {
        var (host, dialog) = Open();

        host.Find(".approval-box input[type=checkbox]").Change(true);
        host.Find("input[id^=RevisionName]").Change("Rev B");
        host.Find("input[id^=BidDueDate]").Change("2030-01-15");
        host.Find("form").Submit();

        var result = await dialog.Result;
        Assert.False(result.Cancelled);
        // Data is the very list passed in, with the first proposal's fields set from the inputs.
        Assert.Same(proposals, result.Data);
        Assert.Equal((true, "Rev B", new DateTime(2030, 1, 15)), (proposals.ProposalDtos[0].ChangesReviewed, proposals.ProposalDtos[0].RevisionName, proposals.ProposalDtos[0].BidDueDate));
        Assert.Empty(host.FindAll(".modal"));
    }

    [Fact]
    public async Task Cancel_ClosesWithoutResult()
    {
        var (host, dialog) = Open();

        // The warning button cancels, so Result completes with Cancelled set.
        host.Find(".btn-outline-warning").Click();

        Assert.True((await dialog.Result).Cancelled);
    }
}
