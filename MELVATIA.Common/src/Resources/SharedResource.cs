using System.Resources;

namespace MELVATIA.Common.Resources;

/// <summary>
/// The shared texts (SharedResource.resx), read through IStringLocalizer&lt;SharedResource&gt;.
/// </summary>
public class SharedResource
{
    private static readonly ResourceManager resourceManager = new(typeof(SharedResource));

    public static string SPR => resourceManager.GetString(nameof(SPR));
}
