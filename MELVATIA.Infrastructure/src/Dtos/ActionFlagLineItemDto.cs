/*
 * An empty data transfer type that declares no members.
 */
namespace MELVATIA.Infrastructure.Dtos;

public class ActionFlagLineItemDto
{
}
