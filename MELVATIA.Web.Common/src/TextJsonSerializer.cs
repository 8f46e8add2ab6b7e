using System.Text.Json;

namespace MELVATIA.Web.Common;

/// <summary>
/// System.Text.Json with defaults that read back what they write: names as declared, matched
/// case-insensitively. Parse errors throw JsonException.
/// </summary>
public static class TextJsonSerializer
{
    private static readonly JsonSerializerOptions DefaultOptions = new() { PropertyNameCaseInsensitive = true };

    public static string SerializeJson<T>(T obj, JsonSerializerOptions? options = null) =>
        JsonSerializer.Serialize(obj, options ?? DefaultOptions);

    public static T? DeserializeJson<T>(string json, JsonSerializerOptions? options = null) =>
        JsonSerializer.Deserialize<T>(json, options ?? DefaultOptions);
}
