// Stand-in for SmartishTable's filter components: the part FilterString and FilterDatesTimes share.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SmartishTable.Filters;
using SmartishTable.Interfaces;

namespace SmartishTable
{
    /// <summary>
    /// Registers itself with the cascaded Root and keeps the rows whose Field value matches
    /// Context.FilterValue; a null or empty value keeps every row.
    /// </summary>
    public abstract class FilterBase<TItem, TValue> : ComponentBase, IFilter<TItem>
    {
        private Func<TItem, object> valueOf;

        protected FilterBase()
        {
            Context = new FilterContext<TValue>(() => Root.Refresh(resetPage: true));
        }

        [CascadingParameter(Name = "SmartishTableRoot")]
        private Root<TItem> Root { get; set; }

        [Parameter]
        public Expression<Func<TItem, object>> Field { get; set; }

        [Parameter]
        public RenderFragment<FilterContext<TValue>> ChildContent { get; set; }

        public FilterContext<TValue> Context { get; }

        public Expression<Func<TItem, bool>> GetFilter()
        {
            TValue value = Context.FilterValue;
            if (value == null || value is "")
            {
                return null;
            }
            return item => Matches(valueOf(item), value);
        }

        protected abstract bool Matches(object fieldValue, TValue value);

        protected override void OnInitialized()
        {
            valueOf = FieldPath.Compile(Field);
            Root.AddFilterComponent(this);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent, Context);
        }
    }
}
