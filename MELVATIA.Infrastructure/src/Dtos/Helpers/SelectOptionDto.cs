namespace MELVATIA.Infrastructure.Dtos.Helpers;

/// <summary>
/// One option of a select list or typeahead.
/// </summary>
public class SelectOptionDto<T>
{
    public T Value { get; set; }
    public string Text { get; set; }
    public int SortOrder { get; set; }
}
