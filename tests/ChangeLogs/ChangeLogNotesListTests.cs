/*
 * Renders ChangeLogNotesList over four notes, one of them deleted, and checks its search and its
 * results limit.
 */
using Bunit;
using MELVATIA.Infrastructure.Dtos;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Tests.Shared;
using MELVATIA.Web.Client.Common.ChangeLogs;

namespace MELVATIA.Tests.ChangeLogs;

public class ChangeLogNotesListTests : FormTestContext
{
    /// <summary>
    /// A note's creation day in March 2024 equals its id, and a deleted date marks the note as
    /// removed.
    /// </summary>
    private static ChangeLogNoteDto Note(int id, string text, string by, DateTimeOffset? deleted = null) => new()
    {
        ChangeLogNoteId = id,
        Description = text,
        AuditFieldsDto = new AuditFieldsDto { CreatedByName = by, CreatedDateTime = new DateTimeOffset(2024, 3, id, 12, 0, 0, TimeSpan.Zero), DeletedDateTime = deleted },
    };

    private static List<ChangeLogNoteDto> Notes() =>
    [
        Note(1, "Customer called about the roof", "Ann Lee"),
        Note(2, "Priced the outlets", "Bob Stone"),
        Note(3, "Roof survey booked", "Cid Ray"),
        Note(4, "Removed roof note", "Ann Lee", DateTimeOffset.UtcNow),
    ];

    private IRenderedComponent<ChangeLogNotesList> RenderNotes(int? limit = null) =>
        Render<ChangeLogNotesList>(p => p.Add(x => x.list, Notes()).Add(x => x.ResultsLimit, limit));

    /// <summary>
    /// Search matches note text or author name regardless of case. The deleted note stays hidden
    /// even though its text contains "roof", and an empty search shows the three live notes.
    /// </summary>
    [Theory]
    [InlineData("ROOF", new[] { "Customer called about the roof", "Roof survey booked" })]
    [InlineData("bob", new[] { "Priced the outlets" })]
    [InlineData("", new[] { "Customer called about the roof", "Priced the outlets", "Roof survey booked" })]
    public void Search_MatchesTextOrAuthorAndHidesDeletedNotes(string search, string[] shown)
    {
        var cut = RenderNotes();

        cut.Find("input[placeholder='Search List...']").Change(search);

        Assert.Equal(shown, Texts(cut, ".hover .col-md-5"));
    }

    [Fact]
    public void ResultsLimit_ShowsTheFirstNotesWithoutSearch()
    {
        // With a limit of 2, only the first two notes appear and the search box is not rendered.
        var cut = RenderNotes(limit: 2);

        Assert.Equal(["Customer called about the roof", "Priced the outlets"], Texts(cut, ".hover .col-md-5"));
        Assert.Empty(cut.FindAll("input[placeholder='Search List...']"));
    }
}
