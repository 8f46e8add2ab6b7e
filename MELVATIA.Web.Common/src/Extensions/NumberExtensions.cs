using System.Globalization;

namespace MELVATIA.Web.Common.Extensions;

public static class NumberExtensions
{
    /// <summary>
    /// Dollars with two decimals, e.g. $1,234.50 and -$20.00, whatever the current culture.
    /// </summary>
    public static string ToCurrencyString(this decimal value) => value.ToString("$#,0.00;-$#,0.00", CultureInfo.InvariantCulture);

    public static string ToCurrencyString(this decimal? value) => value?.ToCurrencyString();

    /// <summary>
    /// A plain number with group separators and up to two decimals, e.g. 1,234.5.
    /// </summary>
    public static string ToValueString(this decimal value) => value.ToString("#,0.##");

    public static string ToValueString(this decimal? value) => value?.ToValueString();

    /// <summary>
    /// Rounded to a whole number, e.g. 12.6 gives 13.
    /// </summary>
    public static string ToValueNoDecimalString(this decimal value) => value.ToString("#,0");
}
