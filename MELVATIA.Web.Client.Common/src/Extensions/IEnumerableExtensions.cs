namespace MELVATIA.Web.Client.Common.Extensions
{
    public static class IEnumerableExtensions
    {
        public enum AggregateFunction
        {
            Sum
        }

        private static readonly Type[] numericTypes = { typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal) };

        /// <summary>
        /// A new T whose writable numeric properties (nullable ones included) hold the aggregate of
        /// that property over source; null values count as 0. Properties named in
        /// excludedPropertyNames, and all others, keep their default.
        /// </summary>
        public static T GetAggregateForAllNumericProperties<T>(this IEnumerable<T> source, AggregateFunction function, string[] excludedPropertyNames) where T : new()
        {
            var result = new T();
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite && !excludedPropertyNames.Contains(p.Name)))
            {
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                if (!numericTypes.Contains(type))
                    continue;

                // Sum is the only function.
                decimal total = source.Sum(x => Convert.ToDecimal(property.GetValue(x) ?? 0m));
                property.SetValue(result, Convert.ChangeType(total, type));
            }
            return result;
        }
    }
}
