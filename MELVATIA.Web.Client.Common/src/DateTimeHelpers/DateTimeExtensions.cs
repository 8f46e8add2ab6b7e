namespace MELVATIA.Web.Client.Common.DateTimeHelpers
{
    /// <summary>
    /// The date texts the apps show. Callers convert to local time first.
    /// </summary>
    public static class DateTimeExtensions
    {
        public static string ToMELVATIADateTimeString(this DateTimeOffset value) => value.ToString("M/d/yyyy h:mm tt");

        public static string ToMELVATIADateString(this DateTimeOffset value) => value.ToString("M/d/yyyy");
    }
}
