// Stand-in for SmartishTable's Pagination: gives its ChildContent the Paginator of the enclosing table.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SmartishTable.Paging;

namespace SmartishTable
{
    public class Pagination : ComponentBase
    {
        [CascadingParameter]
        private Paginator Paginator { get; set; }

        [Parameter]
        public RenderFragment<Paginator> ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent, Paginator);
        }
    }
}
