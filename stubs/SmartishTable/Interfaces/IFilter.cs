// Stand-in for SmartishTable's IFilter<TItem>: a filter a table asks for its condition on each refresh.
using System.Linq.Expressions;

namespace SmartishTable.Interfaces
{
    public interface IFilter<TItem>
    {
        /// <summary>
        /// The condition a row must meet, or null while the filter is inactive.
        /// </summary>
        Expression<Func<TItem, bool>> GetFilter();
    }
}
