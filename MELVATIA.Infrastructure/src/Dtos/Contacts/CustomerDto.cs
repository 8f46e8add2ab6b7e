/*
 * A customer carried only by its name.
 */
namespace MELVATIA.Infrastructure.Dtos.Contacts;

public class CustomerDto
{
    public string Name { get; set; }
}
