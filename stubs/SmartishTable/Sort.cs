// Stand-in for SmartishTable's Sort<TItem>: a header cell that sorts the table by its Field when clicked.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SmartishTable
{
    public class Sort<TItem> : ComponentBase
    {
        private Func<TItem, object> valueOf;

        [CascadingParameter(Name = "SmartishTableRoot")]
        private Root<TItem> Root { get; set; }

        [Parameter]
        public Expression<Func<TItem, object>> Field { get; set; }

        /// <summary>
        /// The table starts sorted by this column.
        /// </summary>
        [Parameter]
        public bool Default { get; set; }

        /// <summary>
        /// The column first sorts descending; later clicks reverse it.
        /// </summary>
        [Parameter]
        public bool Descending { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Other attributes, such as class, go on the header cell.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> Attributes { get; set; }

        internal object ValueOf(TItem item) => valueOf(item);

        protected override void OnInitialized()
        {
            valueOf = FieldPath.Compile(Field);
            if (Default)
            {
                Root.SortBy(this, Descending);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            bool? descending = Root.SortDirection(this);
            builder.OpenElement(0, "th");
            builder.AddMultipleAttributes(1, Attributes);
            if (descending.HasValue)
            {
                builder.AddAttribute(2, "aria-sort", descending.Value ? "descending" : "ascending");
            }
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                () => Root.SortBy(this, Root.SortDirection(this) is bool current ? !current : Descending)));
            builder.AddContent(4, ChildContent);
            if (descending.HasValue)
            {
                builder.AddContent(5, descending.Value ? " ▼" : " ▲");
            }
            builder.CloseElement();
        }
    }
}
