// Stand-in for SmartishTable's FilterString<TItem>: keeps the rows whose Field holds the typed text, ignoring case.
using Microsoft.AspNetCore.Components;
using SmartishTable.Filters;

namespace SmartishTable
{
    public class FilterString<TItem> : FilterBase<TItem, string>
    {
        /// <summary>
        /// Contains, the only operator, keeps rows whose Field has the text anywhere in it.
        /// </summary>
        [Parameter]
        public StringOperators Operator { get; set; }

        protected override bool Matches(object fieldValue, string text)
        {
            string value = fieldValue?.ToString();
            return value != null && value.Contains(text, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
