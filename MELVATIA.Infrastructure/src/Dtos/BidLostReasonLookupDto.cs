/*
 * An empty lookup type that declares no members.
 */
namespace MELVATIA.Infrastructure.Dtos;

public class BidLostReasonLookupDto
{
}
