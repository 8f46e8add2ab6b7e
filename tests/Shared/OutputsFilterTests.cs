/*
 * Renders the outputs filter inside an EditForm bound to a filter DTO and drives its reviewer
 * typeahead. Picked suggestions add their values to the filter's id list in the order picked.
 * Typed text is matched against reviewer names ignoring case. With no lists, the drop-down offers
 * nothing.
 */
using Bunit;
using MELVATIA.Infrastructure.Dtos.Outputs;
using MELVATIA.Web.Client.Common.Shared;

namespace MELVATIA.Tests.Shared;

public class OutputsFilterTests : FormTestContext
{
    /// <summary>
    /// The same DTO is both the form model and FilterDto, so the test can read picks back from the
    /// object it holds.
    /// </summary>
    private IRenderedComponent<OutputsFilter> RenderFilter(OutputsFilterDto filter, OutputsFilterListsDto? lists) =>
        RenderInForm<OutputsFilter>(filter, p => p.Add(x => x.FilterDto, filter).Add(x => x.ListsDto, lists));

    private static OutputsFilterListsDto Reviewers() => new()
    {
        SinglePointOfReviews = [new() { Value = 1, Text = "North Office" }, new() { Value = 2, Text = "South Office" }, new() { Value = 3, Text = "Head Office" }],
    };

    [Fact]
    public void PickingReviewers_FillsTheFilterAndShowsTheirNames()
    {
        var filter = new OutputsFilterDto();
        var cut = RenderFilter(filter, Reviewers());
        Assert.Equal("Filters", cut.Find(".card-header").TextContent.Trim());

        Pick(cut, "South Office");
        Pick(cut, "Head Office");

        // Values 2 and 3 belong to the two picked offices, in the order they were picked.
        Assert.Equal([2, 3], filter.SinglePointOfReviewIds);
        // Each selected chip carries a × remove mark, which is stripped before comparing.
        Assert.Equal(["South Office", "Head Office"], cut.FindAll(".blazored-typeahead__selected").Select(s => s.TextContent.Replace("×", "").Trim()));
    }

    [Fact]
    public void TypedText_MatchesReviewersIgnoringCase()
    {
        var cut = RenderFilter(new OutputsFilterDto(), Reviewers());

        // Upper-case input still finds the matching reviewer. The result list appears after the
        // input is handled, so the assertion is retried.
        cut.Find(".blazored-typeahead__input").Input("NORTH");

        cut.WaitForAssertion(() => Assert.Equal(["North Office"], Texts(cut, ".blazored-typeahead__result")));
    }

    [Fact]
    public void WithoutLists_NothingIsOffered()
    {
        var cut = RenderFilter(new OutputsFilterDto(), null);

        cut.Find(".blazored-typeahead__dropdown").Click();

        Assert.Equal("Nothing Found", cut.Find(".blazored-typeahead__notfound").TextContent.Trim());
    }
}
