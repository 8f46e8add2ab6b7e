namespace MELVATIA.Infrastructure.Dtos;

/// <summary>
/// The version of one part of the product, e.g. Key "MELVATIA".
/// </summary>
public class VersionDto
{
    public string Key { get; set; }
    public string VersionNumber { get; set; }
}
