/*
 * Declares a subsidiary type with no members.
 */
namespace MELVATIA.Infrastructure.Dtos;

public class SubsidiaryDto
{
}
