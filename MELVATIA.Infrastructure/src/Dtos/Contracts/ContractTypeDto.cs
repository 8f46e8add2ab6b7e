/*
 * One contract type option, made of its id and name.
 */
namespace MELVATIA.Infrastructure.Dtos.Contracts;

public class ContractTypeDto
{
    public int Id { get; set; }
    public string Name { get; set; }
}
