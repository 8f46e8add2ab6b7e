// Stand-in for SmartishTable's FilterContext<T>: the value a filter's input edits; a change refreshes the table.
namespace SmartishTable.Filters
{
    public class FilterContext<T>
    {
        private readonly Action changed;
        private T filterValue;

        internal FilterContext(Action changed)
        {
            this.changed = changed;
        }

        public T FilterValue
        {
            get => filterValue;
            set
            {
                if (EqualityComparer<T>.Default.Equals(filterValue, value))
                {
                    return;
                }
                filterValue = value;
                changed();
            }
        }
    }
}
