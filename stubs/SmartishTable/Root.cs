// Stand-in for SmartishTable's Root<TItem>: holds the rows, shows those kept by its filters, sorted and paged, and cascades itself and its Paginator.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SmartishTable.Interfaces;
using SmartishTable.Paging;

namespace SmartishTable
{
    [CascadingTypeParameter(nameof(TItem))]
    public class Root<TItem> : ComponentBase
    {
        private readonly List<IFilter<TItem>> filters = new();
        private readonly Paginator paginator;
        private List<TItem> computedSource;
        private Sort<TItem> sort;
        private bool sortDescending;

        public Root()
        {
            paginator = new Paginator(() => Refresh());
        }

        [Parameter]
        public List<TItem> Items { get; set; }

        /// <summary>
        /// The same as Items, under its other name.
        /// </summary>
        [Parameter]
        public List<TItem> Data { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// The rows on show: Items kept by every active filter, sorted, then paged. Never null.
        /// </summary>
        public List<TItem> DisplayList { get; private set; } = new();

        private List<TItem> Source => Items ?? Data;

        public void AddFilterComponent(IFilter<TItem> filter)
        {
            filters.Add(filter);
        }

        public Task Refresh(bool resetPage = false)
        {
            if (resetPage)
            {
                paginator.ResetPage();
            }
            Compute();
            StateHasChanged();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Adds the item at the end of the caller's own Items list. The only caller pushes.
        /// </summary>
        public void Add(TItem item, bool push)
        {
            Source.Add(item);
            Refresh();
        }

        /// <summary>
        /// The direction the column sorts in (true: descending), or null when it is not the sort.
        /// </summary>
        internal bool? SortDirection(Sort<TItem> column) => sort == column ? sortDescending : null;

        internal void SortBy(Sort<TItem> column, bool descending)
        {
            sort = column;
            sortDescending = descending;
            Refresh(resetPage: true);
        }

        protected override void OnParametersSet()
        {
            if (!ReferenceEquals(Source, computedSource))
            {
                computedSource = Source;
                Compute();
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<Root<TItem>>>(0);
            builder.AddComponentParameter(1, "Name", "SmartishTableRoot");
            builder.AddComponentParameter(2, "Value", this);
            builder.AddComponentParameter(3, "IsFixed", true);
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<CascadingValue<Paginator>>(5);
                content.AddComponentParameter(6, "Value", paginator);
                content.AddComponentParameter(7, "IsFixed", true);
                content.AddComponentParameter(8, "ChildContent", ChildContent);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void Compute()
        {
            IEnumerable<TItem> rows = Source ?? Enumerable.Empty<TItem>();
            foreach (IFilter<TItem> filter in filters)
            {
                // Asked and compiled on every refresh, so each condition reads its filter's
                // current selection.
                Func<TItem, bool> keep = filter.GetFilter()?.Compile();
                if (keep != null)
                {
                    rows = rows.Where(keep);
                }
            }
            if (sort != null)
            {
                rows = sortDescending
                    ? rows.OrderByDescending(sort.ValueOf, Comparer<object>.Default)
                    : rows.OrderBy(sort.ValueOf, Comparer<object>.Default);
            }
            List<TItem> kept = rows.ToList();
            paginator.SetCount(kept.Count);
            DisplayList = paginator.PageSize is int size
                ? kept.Skip((paginator.Page - 1) * size).Take(size).ToList()
                : kept;
        }
    }
}
