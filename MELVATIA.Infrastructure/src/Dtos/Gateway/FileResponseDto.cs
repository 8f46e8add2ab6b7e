namespace MELVATIA.Infrastructure.Dtos.Gateway;

/// <summary>
/// A downloaded file: the open body stream with its name and media type.
/// </summary>
public class FileResponseDto
{
    public Stream Stream { get; set; }
    public string FileName { get; set; }
    public string ContentType { get; set; }
}
