/*
 * Renders each change-log filter inside a table Root over ChangeLogData.Logs and checks that
 * picking and removing choices narrows and restores the rows. Filter wraps a filter component with
 * its choice list and a SelectionChanged callback that counts calls in selectionChanges.
 * RenderTable places that filter before a Repeater that writes one paragraph per visible log, so
 * the paragraphs' text shows which logs the filter kept.
 */
using Bunit;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Tests.Shared;
using MELVATIA.Web.Client.Common.ChangeLogs.Filters;
using Microsoft.AspNetCore.Components;
using SmartishTable;

namespace MELVATIA.Tests.ChangeLogs;

public class ChangeLogFiltersTests : FormTestContext
{
    /// <summary>
    /// xUnit creates a new instance for each test, so this count starts at zero in every test.
    /// </summary>
    private int selectionChanges;

    /// <summary>
    /// The list is passed untyped as the "List" attribute, so each filter receives whatever lookup
    /// type the caller hands it.
    /// </summary>
    private RenderFragment Filter<TFilter>(object list) where TFilter : IComponent => b =>
    {
        b.OpenComponent<TFilter>(0);
        b.AddAttribute(1, "List", list);
        b.AddAttribute(2, "SelectionChanged", EventCallback.Factory.Create(this, () => selectionChanges++));
        b.CloseComponent();
    };

    /// <summary>The filter and a row per change log inside a table Root, as ChangeLogList places them.</summary>
    private IRenderedComponent<Root<ChangeLogDto>> RenderTable(RenderFragment filter) =>
        Render<Root<ChangeLogDto>>(p => p.Add(x => x.Items, ChangeLogData.Logs()).AddChildContent(b =>
        {
            b.AddContent(0, filter);
            b.OpenComponent<Repeater<ChangeLogDto>>(1);
            b.AddAttribute(2, "RowTemplate", (RenderFragment<Repeater<ChangeLogDto>.RepeaterContext>)(row => r =>
            {
                r.OpenElement(0, "p");
                r.AddContent(1, row.Item.Description);
                r.CloseElement();
            }));
            b.CloseComponent();
        }));

    [Theory]
    [InlineData("ProjectType", "Plumbing", new[] { "Extra outlets" })]
    [InlineData("Customer", "Acme", new[] { "Roof repair" })]
    [InlineData("Status", "Approved", new[] { "Roof drain" })]
    [InlineData("Tags", "Roof", new[] { "Roof drain" })]
    public void PickingAChoice_KeepsMatchingChangeLogsUntilCleared(string filter, string choice, string[] kept)
    {
        // Any name other than the first three falls through to the tags filter.
        var cut = RenderTable(filter switch
        {
            "ProjectType" => Filter<ChangeLogProjectTypeFilter>(ChangeLogData.ListData().ProjectTypes),
            "Customer" => Filter<ChangeLogCustomerFilter>(ChangeLogData.Proposals().ProposalDtos),
            "Status" => Filter<ChangeLogStatusFilter>(ChangeLogData.Statuses()),
            _ => Filter<ChangeLogTagsFilter>(ChangeLogData.ListData().Tags),
        });

        Pick(cut, choice);
        Assert.Equal(kept, Texts(cut, "p"));
        // The selected chip's text includes its remove mark "×", which is stripped before
        // comparing it with the choice.
        Assert.Equal(choice, cut.Find(".blazored-typeahead__selected").TextContent.Replace("×", "").Trim());

        // Removing the choice shows all three logs again. The counter reaches 2: one call for the
        // pick and one for the removal.
        cut.Find(".blazored-typeahead__remove").Click();
        Assert.Equal(3, cut.FindAll("p").Count);
        Assert.Equal(2, selectionChanges);
    }

    [Fact]
    public void SecondChoice_WidensTheSelection()
    {
        var cut = RenderTable(Filter<ChangeLogStatusFilter>(ChangeLogData.Statuses()));

        // A second status adds to the first instead of replacing it, so logs in either Open or
        // Sent stay, in the order Logs returns them.
        Pick(cut, "Open");
        Pick(cut, "Sent");

        Assert.Equal(["Roof repair", "Extra outlets"], Texts(cut, "p"));
    }

    [Fact]
    public void InactiveCustomer_IsMarked()
    {
        var proposals = ChangeLogData.Proposals().ProposalDtos;
        proposals[1].CustomerIsActive = false;
        var cut = RenderTable(Filter<ChangeLogCustomerFilter>(proposals));

        // The inactive customer's choice carries an " Inactive" suffix, and picking it still
        // filters on that customer.
        Pick(cut, "Bolt Inactive");

        Assert.Equal(["Extra outlets"], Texts(cut, "p"));
    }
}
