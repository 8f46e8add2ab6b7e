/*
 * A filter for a SmartishTable whose rows are change logs grouped by an int key. On initialization
 * it registers with the cascading table root. Status lookups can be searched by name and converted
 * to their ids. The chosen ids become an expression that keeps only groups whose key is among
 * them. Each selection change notifies an optional callback and then refreshes the table.
 */
using System.Linq.Expressions;
using Blazored.Typeahead;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using Microsoft.AspNetCore.Components;
using SmartishTable;
using SmartishTable.Interfaces;

namespace MELVATIA.Web.Client.Common.ChangeLogs.Filters
{
  public partial class ChangeLogStatusLookupGroupFilter : IFilter<IGrouping<int, ChangeLogDto>>
  {

    [CascadingParameter(Name = "SmartishTableRoot")]
    public Root<IGrouping<int, ChangeLogDto>> Root{ get; set; }
    [Parameter, EditorRequired] public List<ChangeLogStatusTypeLookupDto> List { get; set; } = null!;
    [Parameter]
    public EventCallback SelectionChanged { get; set; }

    public IList<int?> Selected { get; set; } = null!;

    protected override void OnInitialized()
    {
      // Root must be cascaded; otherwise this call throws.
      Root.AddFilterComponent(this);
    }

    public Expression<Func<IGrouping<int, ChangeLogDto>, bool>> GetFilter()
    {
      // Null means this component adds no condition, so an empty selection leaves every group in.
      if (Selected == null || Selected.Count == 0)
        return null;

      // The lambda reads Selected when it is evaluated, not when it is built.
      return x => Selected.Contains(x.Key);
    }

    private Task<IEnumerable<ChangeLogStatusTypeLookupDto>> Search(string searchText)
    {
      IQueryable<ChangeLogStatusTypeLookupDto> query = List.AsQueryable();

      if (!string.IsNullOrWhiteSpace(searchText))
        query = query.Where(w => w.Name.Contains(searchText));

      return Task.FromResult(query.AsEnumerable());
    }

    private int? FilterBindConverter(ChangeLogStatusTypeLookupDto dto)
    {
      // These ids fill Selected, and GetFilter compares them with group keys.
      return dto.ChangeLogStatusTypeLookupId;
    }

    private async Task FilterValuesChanged(IList<int?> result)
    {
      Selected = result;

      // Awaited, so listeners finish before the table refresh below, and their failures surface
      // here.
      if (SelectionChanged.HasDelegate)
        await SelectionChanged.InvokeAsync();

      await Root.Refresh(false);
    }
  }
}
