// Stand-in for SmartishTable's FilterDatesTimes<TItem, TFilter>: keeps the rows whose date Field is on the Operator's side of the chosen date.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SmartishTable.Filters;
using SmartishTable.Interfaces;

namespace SmartishTable
{
    public class FilterDatesTimes<TItem, TFilter> : ComponentBase, IFilter<TItem>
    {
        private Func<TItem, object> valueOf;

        public FilterDatesTimes()
        {
            Context = new FilterContext<TFilter>(() => Root.Refresh(resetPage: true));
        }

        [CascadingParameter(Name = "SmartishTableRoot")]
        private Root<TItem> Root { get; set; }

        [Parameter]
        public Expression<Func<TItem, object>> Field { get; set; }

        [Parameter]
        public DateTimeOperators Operator { get; set; }

        [Parameter]
        public RenderFragment<FilterContext<TFilter>> ChildContent { get; set; }

        /// <summary>
        /// The date to compare with; null keeps every row.
        /// </summary>
        public FilterContext<TFilter> Context { get; }

        public Expression<Func<TItem, bool>> GetFilter()
        {
            TFilter value = Context.FilterValue;
            if (value == null)
            {
                return null;
            }
            return item => Matches(item, value);
        }

        protected override void OnInitialized()
        {
            valueOf = FieldPath.Compile(Field);
            Root.AddFilterComponent(this);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent, Context);
        }

        /// <summary>
        /// A row with no date never matches.
        /// </summary>
        private bool Matches(TItem item, TFilter value)
        {
            DateTimeOffset? field = AsDateTimeOffset(valueOf(item));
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
