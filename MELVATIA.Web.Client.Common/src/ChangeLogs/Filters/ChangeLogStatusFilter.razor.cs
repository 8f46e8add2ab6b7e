/*
 * Offers a multi-select typeahead of change-log statuses and narrows the cascaded SmartishTable's
 * rows to those whose current status is among the chosen ids. After registering with the root in
 * OnInitialized, it searches List by name and binds each pick as its ChangeLogStatusTypeLookupId.
 * On each change it saves the ids, raises the optional SelectionChanged callback and refreshes the
 * root. GetFilter turns the saved ids into a predicate on CurrentStatusLookupId.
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
    public class ChangeLogStatusFilter : ComponentBase, IFilter<ChangeLogDto>
    {
        [CascadingParameter(Name = "SmartishTableRoot")]
        public Root<ChangeLogDto> Root { get; set; }

        [Parameter, EditorRequired]
        public List<ChangeLogStatusTypeLookupDto> List { get; set; }

        [Parameter]
        public EventCallback SelectionChanged { get; set; }

        /// <summary>
        /// Chosen status ids; null until the first selection change arrives.
        /// </summary>
        public IList<int?> Selected { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazoredTypeahead<ChangeLogStatusTypeLookupDto, int?>>(0);
            builder.AddAttribute(1, "Values", Selected);
            builder.AddAttribute(2, "SearchMethod", new Func<string, Task<IEnumerable<ChangeLogStatusTypeLookupDto>>>(Search));
            builder.AddAttribute(3, "placeholder", "Select...");
            builder.AddAttribute(4, "MaximumSuggestions", 100);
            builder.AddAttribute(5, "ValuesChanged", EventCallback.Factory.Create<IList<int?>>(this, FilterValuesChanged));
            builder.AddAttribute(6, "ValuesExpression", (Expression<Func<IList<int?>>>)(() => Selected));
            builder.AddAttribute(7, "ConvertMethod", new Func<ChangeLogStatusTypeLookupDto, int?>(FilterBindConverter));
            builder.AddAttribute(8, "EnableDropDown", true);
            builder.AddAttribute(9, "ShowDropDownOnFocus", true);
            builder.AddAttribute(10, "NotFoundTemplate", (RenderFragment<string>)(notFoundContext => content =>
            {
                content.AddContent(11, "Nothing Found");
            }));
            builder.AddAttribute(12, "SelectedTemplate", (RenderFragment<int?>)(selected => content =>
            {
                // Single requires each selected id to appear exactly once in List, otherwise the
                // chip fails to render.
                content.AddContent(13, List.Single(s => s.ChangeLogStatusTypeLookupId == selected).Name);
            }));
            builder.AddAttribute(14, "ResultTemplate", (RenderFragment<ChangeLogStatusTypeLookupDto>)(resultDto => content =>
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
            // No predicate is produced for a null or empty selection; null entries are not
            // removed, so they still count as a selection.
            if (Selected is null || Selected.Count == 0) return null;
            // Keeps rows whose CurrentStatusLookupId is in the selection: Selected = [1, 3] keeps
            // status 3 and drops status 2. Selected is read when the predicate is evaluated.
            return x => Selected.Contains(x.CurrentStatusLookupId);
        }

        private Task<IEnumerable<ChangeLogStatusTypeLookupDto>> Search(string searchText)
        {
            var query = List.AsQueryable();
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                // Case-sensitive substring match on the status name; blank text returns all
                // statuses.
                query = query.Where(w => w.Name.Contains(searchText));
            }
            return Task.FromResult(query.AsEnumerable());
        }

        private int? FilterBindConverter(ChangeLogStatusTypeLookupDto dto)
        {
            // A null pick yields a null id instead of an exception.
            return dto?.ChangeLogStatusTypeLookupId;
        }

        private async Task FilterValuesChanged(IList<int?> result)
        {
            // Saved before notifying and refreshing so both see the new selection.
            Selected = result;

            if (SelectionChanged.HasDelegate)
                await SelectionChanged.InvokeAsync();

            await Root.Refresh();
        }
    }
}
