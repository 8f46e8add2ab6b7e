namespace MELVATIA.Common.Extensions;

public static class DoubleExtensions
{
    /// <summary>
    /// A plain number with group separators and up to two decimals, e.g. 1,234.5.
    /// </summary>
    public static string ToValueString(this double value) => value.ToString("#,0.##");
}
