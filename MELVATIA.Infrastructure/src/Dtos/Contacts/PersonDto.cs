/*
 * An empty data transfer type that declares no members.
 */
namespace MELVATIA.Infrastructure.Dtos.Contacts;

public class PersonDto
{
}
