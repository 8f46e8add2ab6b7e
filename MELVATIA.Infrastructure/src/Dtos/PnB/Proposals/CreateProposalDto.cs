/*
 * Declares a proposal creation type with no members.
 */
namespace MELVATIA.Infrastructure.Dtos.PnB.Proposals;

public class CreateProposalDto
{
}
