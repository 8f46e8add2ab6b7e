namespace MELVATIA.Web.Client.Common
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The first count items, or all of them when count is null.
        /// </summary>
        public static IEnumerable<T> TakeOrAll<T>(this IEnumerable<T> source, int? count) =>
            count.HasValue ? source.Take(count.Value) : source;
    }
}
