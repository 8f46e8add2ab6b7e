using System.Text.Json;
using MELVATIA.Infrastructure.Dtos.PnB.Proposals;

namespace MELVATIA.Infrastructure.Dtos.ChangeLog;

public class ProjectChangeLogsDto
{
    public List<ChangeLogDto> ChangeLogs { get; set; } = new();
    public ProposalListDto? ProposalListDto { get; set; }

    /// <summary>
    /// Compares content: the proposals, and the change logs in any order, leaving out blank and
    /// removed lines as a save does.
    /// </summary>
    public static bool operator ==(ProjectChangeLogsDto? left, ProjectChangeLogsDto? right) =>
        ReferenceEquals(left, right) || (left is not null && right is not null && left.Content().SequenceEqual(right.Content()));

    public static bool operator !=(ProjectChangeLogsDto? left, ProjectChangeLogsDto? right) => !(left == right);

    public override bool Equals(object? obj) => obj is ProjectChangeLogsDto other && this == other;

    public override int GetHashCode() => string.Concat(Content()).GetHashCode();

    private IEnumerable<string> Content() => (ChangeLogs ?? new())
        .Where(x => !x.IsBlankLine && !x.Removed)
        .Select(x => JsonSerializer.Serialize(x))
        .Order()
        .Prepend(JsonSerializer.Serialize(ProposalListDto));
}
