// Stand-in for SmartishTable's Repeater<TItem>: renders its template once per row of the table's DisplayList, or the empty template.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SmartishTable
{
    public class Repeater<TItem> : ComponentBase
    {
        [CascadingParameter(Name = "SmartishTableRoot")]
        private Root<TItem> Root { get; set; }

        [Parameter]
        public RenderFragment<RepeaterContext> RowTemplate { get; set; }

        [Parameter]
        public RenderFragment<RepeaterContext> ItemTemplate { get; set; }

        [Parameter]
        public RenderFragment<RepeaterContext> ChildContent { get; set; }

        [Parameter]
        public RenderFragment EmptyTemplate { get; set; }

        [Parameter]
        public RenderFragment EmptyResult { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            List<TItem> rows = Root.DisplayList;
            if (rows.Count == 0)
            {
                builder.AddContent(0, EmptyTemplate ?? EmptyResult);
                return;
            }
            RenderFragment<RepeaterContext> template = RowTemplate ?? ItemTemplate ?? ChildContent;
            foreach (TItem row in rows)
            {
                builder.AddContent(1, template, new RepeaterContext(row));
            }
        }

        /// <summary>
        /// One row of DisplayList.
        /// </summary>
        public class RepeaterContext
        {
            internal RepeaterContext(TItem item)
            {
                Item = item;
            }

            public TItem Item { get; }
        }
    }
}
