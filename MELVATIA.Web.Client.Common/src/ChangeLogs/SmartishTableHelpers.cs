using System.Reflection;
using SmartishTable.Filters;

namespace MELVATIA.Web.Client.Common.ChangeLogs
{
    public static class SmartishTableHelpers
    {
        /// <summary>
        /// The operator of each string property's text filter, keyed by property name: Contains.
        /// </summary>
        public static Dictionary<string, StringOperators> GetStringOperatorsForTypeProperties(List<PropertyInfo> properties)
        {
            var operators = new Dictionary<string, StringOperators>();
            foreach (var property in properties.Where(p => p.PropertyType == typeof(string)))
                operators[property.Name] = StringOperators.Contains;
            return operators;
        }
    }
}
