/*
 * Exercises the modal dialogs from the outside: a BlazoredModalHost is rendered, a dialog is
 * opened through the IModalService registered by the base context, its buttons are clicked in the
 * host's markup, and the awaited dialog Result is checked. Show<T> turns name/value pairs into
 * ModalParameters and opens the dialog with a fixed title and the custom layout. The listing test
 * opens through ModalHelpers.OpenProjectListing instead and checks that the returned task stays
 * pending until the dialog is closed.
 */
using System.Globalization;
using Blazored.Modal;
using Blazored.Modal.Services;
using Bunit;
using MELVATIA.Infrastructure.Dtos.Reports;
using MELVATIA.Web.Client.Common;
using MELVATIA.Web.Client.Common.Modals;
using Microsoft.Extensions.DependencyInjection;

namespace MELVATIA.Tests.Client;

public class DialogTests : ClientTestContext
{
    /// <summary>
    /// Fixes the culture because the listing cases expect US currency and grouping, e.g. 1234567.4m
    /// with format c0 must read "$1,234,567".
    /// </summary>
    public DialogTests() => CultureInfo.CurrentCulture = new CultureInfo("en-US");

    /// <summary>
    /// Resolved from the container on each access; AddBlazoredModal in the base constructor
    /// supplies it.
    /// </summary>
    private IModalService Modals => Services.GetRequiredService<IModalService>();

    /// <summary>Shows the dialog as ChangeLogNotesList does.</summary>
    private (IRenderedComponent<BlazoredModalHost> Host, IModalReference Dialog) Show<T>(params (string Name, object Value)[] values) where T : Microsoft.AspNetCore.Components.IComponent
    {
        // The host is rendered before the dialog is shown, so the dialog's markup can be found
        // through host.
        var host = Render<BlazoredModalHost>();
        var parameters = new ModalParameters();
        foreach (var (name, value) in values)
            parameters.Add(name, value);
        // With the custom layout the dialog draws its own .modal-title and .modal-body, which the
        // tests query directly.
        var dialog = Modals.Show<T>("Delete Note", parameters, new ModalOptions { UseCustomLayout = true });
        return (host, dialog);
    }

    /// <summary>
    /// Each case names the button to click and the expected Cancelled flag; null means clicking the
    /// .btn-close cross instead of a text button.
    /// </summary>
    [Theory]
    [InlineData("Yes", false)]
    [InlineData("No", true)]
    [InlineData(null, true)]
    public async Task ConfirmDialog_YesConfirmsAndNoOrCloseCancels(string? button, bool cancelled)
    {
        var (host, dialog) = Show<ConfirmDialog>((nameof(ConfirmDialog.MainText), "Delete this note?"));
        Assert.Equal("Delete Note", host.Find(".modal-title").TextContent);
        Assert.Equal("Delete this note?", host.Find(".modal-body").TextContent);

        (button == null ? host.Find(".btn-close") : host.FindAll("button").Single(b => b.TextContent == button)).Click();

        // Result completes only when the dialog closes, and once it has, no .modal element may
        // remain in the host.
        var result = await dialog.Result;
        Assert.Equal(cancelled, result.Cancelled);
        Assert.Empty(host.FindAll(".modal"));
    }

    [Fact]
    public async Task InputDialog_OkReturnsTheEditedText()
    {
        // PromptText is the starting text of the input, so "old note" must appear as its value
        // attribute.
        var (host, dialog) = Show<InputDialog>((nameof(InputDialog.MainText), "Edit Note Text"), (nameof(InputDialog.PromptText), "old note"));
        Assert.Equal("Edit Note Text", host.Find("label").TextContent);
        Assert.Equal("old note", host.Find("input").GetAttribute("value"));

        // Input raises the input event with the new text; clicking OK must then return that text
        // as the result's Data.
        host.Find("input").Input("new note");
        host.FindAll("button").Single(b => b.TextContent == "OK").Click();

        var result = await dialog.Result;
        Assert.False(result.Cancelled);
        Assert.Equal("new note", (string)result.Data);
    }

    /// <summary>
    /// OK without editing returns the original PromptText; Cancel gives a cancelled result with
    /// null Data.
    /// </summary>
    [Theory]
    [InlineData("OK", false, "old note")]
    [InlineData("Cancel", true, null)]
    public async Task InputDialog_UntouchedOkKeepsThePromptAndCancelCancels(string button, bool cancelled, string? data)
    {
        var (host, dialog) = Show<InputDialog>((nameof(InputDialog.MainText), "Edit Note Text"), (nameof(InputDialog.PromptText), "old note"));

        host.FindAll("button").Single(b => b.TextContent == button).Click();

        var result = await dialog.Result;
        Assert.Equal(cancelled, result.Cancelled);
        Assert.Equal(data, result.Data);
    }

    /// <summary>
    /// The second project leaves ContractValue and TotalCost unset, so its two money cells must
    /// render empty, as "P-2|School|Bolt||" expects.
    /// </summary>
    private static readonly List<ProjectListingDto> Projects = new()
    {
        new() { ProjectNumber = "P-1", Name = "Clinic", CustomerName = "Acme", ContractValue = 1234567.4m, TotalCost = 1000m },
        new() { ProjectNumber = "P-2", Name = "School", CustomerName = "Bolt" },
    };

    /// <summary>
    /// c0 rounds 1234567.4 to "$1,234,567" and 1000 to "$1,000"; n1 with suffix "k" gives
    /// "1,234,567.4k" and "1,000.0k"; money false drops both money columns entirely.
    /// </summary>
    [Theory]
    [InlineData(true, "c0", "", "Project #|Name|Customer|Contract Value|Total Cost", "P-1|Clinic|Acme|$1,234,567|$1,000")]
    [InlineData(true, "n1", "k", "Project #|Name|Customer|Contract Value|Total Cost", "P-1|Clinic|Acme|1,234,567.4k|1,000.0k")]
    [InlineData(false, "c0", "", "Project #|Name|Customer", "P-1|Clinic|Acme")]
    public async Task ProjectListingDialog_MoneyColumnsOnlyWhenAskedInTheGivenFormat(bool money, string format, string suffix, string headers, string firstRow)
    {
        var host = Render<BlazoredModalHost>();

        // Run on the renderer's dispatcher; the returned task stands for the whole time the
        // listing dialog is open.
        var open = host.InvokeAsync(() => ModalHelpers.OpenProjectListing(Modals, "Projects", money, Projects, format, suffix));

        Assert.Equal("Projects", host.Find(".modal-title").TextContent);
        Assert.Equal(headers, string.Join("|", host.FindAll("th").Select(t => t.TextContent)));
        var rows = host.FindAll("tbody tr");
        Assert.Equal(firstRow, string.Join("|", rows[0].QuerySelectorAll("td").Select(t => t.TextContent)));
        Assert.Equal(money ? "P-2|School|Bolt||" : "P-2|School|Bolt", string.Join("|", rows[1].QuerySelectorAll("td").Select(t => t.TextContent)));
        Assert.False(open.IsCompleted);

        host.Find(".btn-close").Click();
        // The bounded wait makes a dialog that never completes fail after five seconds rather than
        // hang the run.
        await open.WaitAsync(TimeSpan.FromSeconds(5));
    }
}
