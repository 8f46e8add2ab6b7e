// Stand-in for SmartishTable's FilterDatesTimes<TItem, TFilter>: keeps the rows whose date Field is on the Operator's side of the chosen date.
using Microsoft.AspNetCore.Components;
using SmartishTable.Filters;

namespace SmartishTable
{
    public class FilterDatesTimes<TItem, TFilter> : FilterBase<TItem, TFilter>
    {
        [Parameter]
        public DateTimeOperators Operator { get; set; }

        /// <summary>
        /// A row with no date never matches.
        /// </summary>
        protected override bool Matches(object fieldValue, TFilter value)
        {
            DateTimeOffset? field = AsDateTimeOffset(fieldValue);
            DateTimeOffset? bound = AsDateTimeOffset(value);
            return Operator == DateTimeOperators.GreaterThanOrEqual ? field >= bound : field <= bound;
        }

        private static DateTimeOffset? AsDateTimeOffset(object value) => value switch
        {
            DateTimeOffset dateTimeOffset => dateTimeOffset,
            DateTime dateTime => new DateTimeOffset(dateTime),
            _ => null,
        };
    }
}
