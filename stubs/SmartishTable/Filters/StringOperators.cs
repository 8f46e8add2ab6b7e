// Stand-in for SmartishTable's StringOperators: how FilterString compares text.
namespace SmartishTable.Filters
{
    public enum StringOperators
    {
        Contains = 0,
    }
}
