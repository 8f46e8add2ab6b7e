/*
 * An empty data transfer type that declares no members.
 */
namespace MELVATIA.Infrastructure.Dtos.Gateway.PnB;

public class AccountingDto
{
}
