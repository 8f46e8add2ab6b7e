/*
 * Wraps a list of proposals, starting empty, so they are validated as one form.
 */
namespace MELVATIA.Infrastructure.Dtos.PnB.Proposals;

public class ProposalListDto
{
    public List<ProposalDto> ProposalDtos { get; set; } = new();
}
