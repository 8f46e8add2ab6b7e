/*
 * An owned type that declares no properties, so it holds no settings.
 */
namespace MELVATIA.Common.OwnedTypes;

public class ChartSettings
{
}
