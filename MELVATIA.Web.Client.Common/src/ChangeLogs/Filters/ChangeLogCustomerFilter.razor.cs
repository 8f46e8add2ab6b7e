/*
 * Renders a multi-select customer typeahead over the supplied proposals and turns the chosen
 * proposal ids into a row predicate for a SmartishTable of change logs. In OnInitialized the
 * component registers itself with the cascaded table root. The typeahead searches the in-memory
 * List, converts each pick to its ProposalId and reports the id list to FilterValuesChanged. That
 * handler stores the ids in Selected, notifies any parent listener and asks the root to refresh,
 * and GetFilter reads Selected to build the predicate. Root must be cascaded under the name
 * SmartishTableRoot before OnInitialized runs, since it is dereferenced there.
 */
using Blazored.Typeahead;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Infrastructure.Dtos.PnB.Proposals;
using MELVATIA.Web.Client.Common.Helpers;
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
    public class ChangeLogCustomerFilter : ComponentBase, IFilter<ChangeLogDto>
    {
        [CascadingParameter(Name = "SmartishTableRoot")]
        public Root<ChangeLogDto> Root { get; set; }

        [Parameter, EditorRequired]
        public List<ProposalDto> List { get; set; }

        [Parameter]
        public EventCallback SelectionChanged { get; set; }

        /// <summary>
        /// Chosen proposal ids, set only by FilterValuesChanged; null before the first change and
        /// may contain null entries.
        /// </summary>
        public IList<int?> Selected { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals and stay unique across this builder and its
            // nested templates, so the renderer can match elements between renders; reusing or
            // reordering them changes how updates are diffed.
            builder.OpenComponent<BlazoredTypeahead<ProposalDto, int?>>(0);
            builder.AddAttribute(1, "Values", Selected);
            builder.AddAttribute(2, "SearchMethod", new Func<string, Task<IEnumerable<ProposalDto>>>(Search));
            builder.AddAttribute(3, "placeholder", "Select...");
            builder.AddAttribute(4, "MaximumSuggestions", 100);
            builder.AddAttribute(5, "ValuesChanged", EventCallback.Factory.Create<IList<int?>>(this, FilterValuesChanged));
            // Names the bound property for the typeahead, completing the Values / ValuesChanged /
            // ValuesExpression binding trio.
            builder.AddAttribute(6, "ValuesExpression", (Expression<Func<IList<int?>>>)(() => Selected));
            builder.AddAttribute(7, "ConvertMethod", new Func<ProposalDto, int?>(FilterBindConverter));
            builder.AddAttribute(8, "EnableDropDown", true);
            builder.AddAttribute(9, "ShowDropDownOnFocus", true);
            builder.AddAttribute(10, "NotFoundTemplate", (RenderFragment<string>)(notFoundContext => content =>
            {
                content.AddContent(11, "Nothing Found");
            }));
            builder.AddAttribute(12, "SelectedTemplate", (RenderFragment<int?>)(selected => content =>
            {
                // Single needs exactly one proposal in List with the selected id; a missing or
                // repeated id makes rendering the chip throw.
                var customer = List.Single(s => s.ProposalId == selected);
                content.AddContent(13, customer.CustomerName);
                content.AddContent(14, " ");
                content.OpenComponent<IsActive>(15);
                content.AddAttribute(16, "Value", customer.CustomerIsActive);
                content.AddAttribute(17, "HideOnTrue", true);
                content.AddAttribute(18, "UseValueText", true);
                content.CloseComponent();
            }));
            builder.AddAttribute(19, "ResultTemplate", (RenderFragment<ProposalDto>)(resultDto => content =>
            {
                content.AddContent(20, resultDto.CustomerName);
                content.AddContent(21, " ");
                content.OpenComponent<IsActive>(22);
                content.AddAttribute(23, "Value", resultDto.CustomerIsActive);
                content.AddAttribute(24, "HideOnTrue", true);
                content.AddAttribute(25, "UseValueText", true);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            Root.AddFilterComponent(this);
        }
        public Expression<Func<ChangeLogDto, bool>> GetFilter()
        {
            // Null entries are ignored, so a selection of only nulls counts as empty and yields no
            // predicate; for example [null, 5] filters on 5 alone.
            if (Selected is null || Selected.Where(w => w.HasValue).Count() == 0) return null;
            // A row passes when its SelectedProposals shares at least one id with the selection:
            // {3, 7} matches a selection of {7}, and rows with null SelectedProposals never pass.
            // Selected is read when the expression runs, not when it is built.
            return x => x.SelectedProposals != null && x.SelectedProposals.Intersect(Selected.Where(w => w.HasValue).Select(s => s.Value)).Any();
        }

        private Task<IEnumerable<ProposalDto>> Search(string searchText)
        {
            var query = List.AsQueryable();
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                // Case-sensitive substring match on the customer name; blank or whitespace text
                // returns the whole list, and the typeahead shows at most 100 suggestions.
                query = query.Where(w => w.CustomerName.Contains(searchText));
            }
            return Task.FromResult(query.AsEnumerable());
        }

        private int? FilterBindConverter(ProposalDto dto)
        {
            // A null pick maps to a null id instead of throwing.
            return dto?.ProposalId;
        }

        private async Task FilterValuesChanged(IList<int?> result)
        {
            // Stored before the callback and refresh so that any later GetFilter call uses the new
            // ids.
            Selected = result;

            if (SelectionChanged.HasDelegate)
                await SelectionChanged.InvokeAsync();

            await Root.Refresh();
        }
    }
}
