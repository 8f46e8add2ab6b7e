// Stand-in for SmartishTable's Paginator: the page state of one table; changing Page or PageSize re-renders the table.
namespace SmartishTable.Paging
{
    public class Paginator
    {
        private readonly Action changed;
        private int page = 1;
        private int? pageSize;

        internal Paginator(Action changed)
        {
            this.changed = changed;
        }

        public int Page
        {
            get => page;
            set
            {
                page = value;
                changed();
            }
        }

        /// <summary>
        /// Rows per page; null shows all rows. Setting it goes back to page 1.
        /// </summary>
        public int? PageSize
        {
            get => pageSize;
            set
            {
                pageSize = value;
                page = 1;
                changed();
            }
        }

        /// <summary>
        /// Number of rows that pass the filters, over all pages.
        /// </summary>
        public int Count { get; private set; }

        public int PageCount => PageSize is int size ? Math.Max(1, (Count + size - 1) / size) : 1;

        public bool IsPreviousPageEnabled => Page > 1;

        public bool IsNextPageEnabled => Page < PageCount;

        public int PageLowerBound => Count == 0 ? 0 : PageSize is int size ? (Page - 1) * size + 1 : 1;

        public int PageUpperBound => PageSize is int size ? Math.Min(Page * size, Count) : Count;

        internal void ResetPage() => page = 1;

        /// <summary>
        /// Sets Count and pulls Page back into 1..PageCount, without a refresh of its own.
        /// </summary>
        internal void SetCount(int count)
        {
            Count = count;
            page = Math.Clamp(page, 1, PageCount);
        }
    }
}
