/*
 * Footer data: the list of versions to show, which may be null.
 */
namespace MELVATIA.Infrastructure.Dtos;

public class FooterDto
{
    public List<VersionDto> Versions { get; set; }
}
