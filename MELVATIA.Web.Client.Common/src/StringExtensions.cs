/*
 * Extension methods that turn raw strings into display text: shortening with an ellipsis, building
 * status CSS class names and formatting phone numbers, with blank input giving an empty string.
 */
using System;
using System.Text.RegularExpressions;

public static class StringExtensions
{
    public static string TruncateWithEllipsis(this string s, int length = 30)
    {
        if (string.IsNullOrWhiteSpace(s))
        {
            return "";
        }

        // Blank strings return before this check, so a length below three is only rejected for
        // non-blank input.
        if ("...".Length > length)
            throw new ArgumentOutOfRangeException(nameof(length), length, "length must be at least as long as ellipsis.");

        // For a 40-character string and length 30, the first 27 characters plus "..." give exactly
        // 30.
        if (s.Length > length)
            return string.Concat(s.AsSpan(0, length - "...".Length), "...".AsSpan());

        return s;
    }

    public static string GetStatusTextColor(this string s)
    {
        if (string.IsNullOrWhiteSpace(s))
        {
            return "";
        }

        // For example, "Active" becomes "text-color-status-active".
        return "text-color-status-" + s.ToLower();
    }

    public static string GetProjectStatusBorderColor(this string s)
    {
        if (string.IsNullOrWhiteSpace(s))
        {
            return "";
        }

        return "border-color-status-" + s.ToLower();
    }

    public static string FormatPhoneNumber(this string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }
        // Every non-digit is stripped; exactly ten digits are printed in "(###) ###-####" form,
        // and any other count comes back as bare digits.
        string digitsOnly = new Regex(@"\D").Replace(value, string.Empty);

        return digitsOnly.Length == 10
            ? Convert.ToInt64(digitsOnly).ToString("(###) ###-####")
            : digitsOnly;
    }
}
