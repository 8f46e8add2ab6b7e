/*
 * Offers a multi-select work type typeahead over the supplied lookup list and turns the chosen
 * WorkTypeLookupId values into a change-log row predicate for the cascaded SmartishTable root. The
 * component registers itself with the root in OnInitialized and searches List by name. It binds
 * each pick as its id, and on every change stores the ids, raises the optional SelectionChanged
 * callback and refreshes the root. GetFilter builds the predicate from whatever Selected holds
 * when it is called.
 */
using Blazored.Typeahead;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Infrastructure.Dtos.PnB.Proposals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SmartishTable;
using SmartishTable.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MELVATIA.Web.Client.Common.ChangeLogs.Filters
{
    public class ChangeLogProjectTypeFilter : ComponentBase, IFilter<ChangeLogDto>
    {
        [CascadingParameter(Name = "SmartishTableRoot")]
        public Root<ChangeLogDto> Root { get; set; }

        [Parameter, EditorRequired]
        public List<Infrastructure.Dtos.WorkTypeLookupDto> List { get; set; }

        [Parameter]
        public EventCallback SelectionChanged { get; set; }

        /// <summary>
        /// Chosen work type ids; null until the typeahead reports its first change.
        /// </summary>
        public IList<int?> Selected { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazoredTypeahead<Infrastructure.Dtos.WorkTypeLookupDto, int?>>(0);
            builder.AddAttribute(1, "Values", Selected);
            builder.AddAttribute(2, "SearchMethod", new Func<string, Task<IEnumerable<Infrastructure.Dtos.WorkTypeLookupDto>>>(Search));
            builder.AddAttribute(3, "placeholder", "Select...");
            builder.AddAttribute(4, "MaximumSuggestions", 100);
            builder.AddAttribute(5, "ValuesChanged", EventCallback.Factory.Create<IList<int?>>(this, FilterValuesChanged));
            builder.AddAttribute(6, "ValuesExpression", (Expression<Func<IList<int?>>>)(() => Selected));
            builder.AddAttribute(7, "ConvertMethod", new Func<Infrastructure.Dtos.WorkTypeLookupDto, int?>(FilterBindConverter));
            builder.AddAttribute(8, "EnableDropDown", true);
            builder.AddAttribute(9, "ShowDropDownOnFocus", true);
            builder.AddAttribute(10, "NotFoundTemplate", (RenderFragment<string>)(notFoundContext => content =>
            {
                content.AddContent(11, "Nothing Found");
            }));
            builder.AddAttribute(12, "SelectedTemplate", (RenderFragment<int?>)(selected => content =>
            {
                // Single requires exactly one lookup in List with this id, otherwise rendering the
                // selected chip throws.
                content.AddContent(13, List.Single(s => s.WorkTypeLookupId == selected).Name);
            }));
            builder.AddAttribute(14, "ResultTemplate", (RenderFragment<Infrastructure.Dtos.WorkTypeLookupDto>)(resultDto => content =>
            {
                content.AddContent(15, resultDto.Name);
            }));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            Root.AddFilterComponent(this);
        }
        public Expression<Func<ChangeLogDto, bool>> GetFilter()
        {
            // Only a null or empty list yields no predicate; a list holding null entries still
            // produces one.
            if (Selected is null || Selected.Count == 0) return null;
            // Membership test on the row's work type id: with Selected = [2, 4], a row whose
            // WorkTypeLookupId is 4 passes and one with 3 does not.
            return x => Selected.Contains(x.WorkTypeLookupId);
        }

        private Task<IEnumerable<Infrastructure.Dtos.WorkTypeLookupDto>> Search(string searchText)
        {
            var query = List.AsQueryable();
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                // Case-sensitive substring match on Name; blank or whitespace text skips filtering
                // and returns every lookup.
                query = query.Where(w => w.Name.Contains(searchText));
            }
            return Task.FromResult(query.AsEnumerable());
        }

        private int? FilterBindConverter(Infrastructure.Dtos.WorkTypeLookupDto dto)
        {
            // A null pick maps to a null id rather than throwing.
            return dto?.WorkTypeLookupId;
        }

        private async Task FilterValuesChanged(IList<int?> result)
        {
            // Stored first so the parent callback and the refresh both observe the updated
            // selection.
            Selected = result;

            if (SelectionChanged.HasDelegate)
                await SelectionChanged.InvokeAsync();

            await Root.Refresh();
        }
    }
}
