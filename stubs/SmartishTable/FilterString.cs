// Stand-in for SmartishTable's FilterString<TItem>: keeps the rows whose Field holds the typed text, ignoring case.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SmartishTable.Filters;
using SmartishTable.Interfaces;

namespace SmartishTable
{
    public class FilterString<TItem> : ComponentBase, IFilter<TItem>
    {
        private Func<TItem, object> valueOf;

        public FilterString()
        {
            Context = new FilterContext<string>(() => Root.Refresh(resetPage: true));
        }

        [CascadingParameter(Name = "SmartishTableRoot")]
        private Root<TItem> Root { get; set; }

        [Parameter]
        public Expression<Func<TItem, object>> Field { get; set; }

        /// <summary>
        /// Contains, the only operator, keeps rows whose Field has the text anywhere in it.
        /// </summary>
        [Parameter]
        public StringOperators Operator { get; set; }

        [Parameter]
        public RenderFragment<FilterContext<string>> ChildContent { get; set; }

        /// <summary>
        /// The text to look for; an empty text keeps every row.
        /// </summary>
        public FilterContext<string> Context { get; }

        public Expression<Func<TItem, bool>> GetFilter()
        {
            string text = Context.FilterValue;
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            return item => Matches(item, text);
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

        private bool Matches(TItem item, string text)
        {
            string value = valueOf(item)?.ToString();
            return value != null && value.Contains(text, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
