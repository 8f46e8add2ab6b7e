// Stand-in for SmartishTable's DateTimeOperators: how FilterDatesTimes compares a row's date with the filter value.
namespace SmartishTable.Filters
{
    public enum DateTimeOperators
    {
        GreaterThanOrEqual,
        LessThanOrEqual,
    }
}
