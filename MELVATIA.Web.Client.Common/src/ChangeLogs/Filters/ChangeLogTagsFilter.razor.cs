/*
 * Renders a tag typeahead inside a SmartishTable and turns the chosen project tags into a row
 * predicate for change-log entries. On initialization the component registers itself with the
 * cascaded table root. When the user changes the selection, the component stores it, notifies the
 * parent, and asks the root to refresh. The refresh then reads the predicate through GetFilter.
 */
using Blazored.Typeahead;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Infrastructure.Dtos.Projects;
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
    public class ChangeLogTagsFilter : ComponentBase, IFilter<ChangeLogDto>
    {
        [CascadingParameter(Name = "SmartishTableRoot")]
        public Root<ChangeLogDto> Root { get; set; }

        [Parameter, EditorRequired]
        public List<ProjectTagDto> List { get; set; }

        [Parameter]
        public EventCallback SelectionChanged { get; set; }

        /// <summary>
        /// Holds the typeahead's current values; it stays null until the first ValuesChanged
        /// callback assigns it.
        /// </summary>
        public IList<ProjectTagDto> Selected { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazoredTypeahead<ProjectTagDto, ProjectTagDto>>(0);
            builder.AddAttribute(1, "Values", Selected);
            // Suggestions come from the in-memory List and are capped at 100 by MaximumSuggestions
            // below.
            builder.AddAttribute(2, "SearchMethod", new Func<string, Task<IEnumerable<ProjectTagDto>>>(Search));
            builder.AddAttribute(3, "placeholder", "Select...");
            builder.AddAttribute(4, "MaximumSuggestions", 100);
            builder.AddAttribute(5, "ValuesChanged", EventCallback.Factory.Create<IList<ProjectTagDto>>(this, FilterValuesChanged));
            builder.AddAttribute(6, "ValuesExpression", (Expression<Func<IList<ProjectTagDto>>>)(() => Selected));
            // Item and value types are both ProjectTagDto, so the conversion simply passes the
            // selected tag through.
            builder.AddAttribute(7, "ConvertMethod", new Func<ProjectTagDto, ProjectTagDto>(FilterBindConverter));
            builder.AddAttribute(8, "EnableDropDown", true);
            builder.AddAttribute(9, "ShowDropDownOnFocus", true);
            builder.AddAttribute(10, "NotFoundTemplate", (RenderFragment<string>)(notFound => content => content.AddContent(11, "Nothing Found")));
            builder.AddAttribute(12, "SelectedTemplate", (RenderFragment<ProjectTagDto>)(selected => content => content.AddContent(13, selected.Name)));
            builder.AddAttribute(14, "ResultTemplate", (RenderFragment<ProjectTagDto>)(resultDto => content => content.AddContent(15, resultDto.Name)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Registration happens before any refresh, so the root can query GetFilter on this
        /// component.
        /// </summary>
        protected override void OnInitialized() => Root.AddFilterComponent(this);

        public Expression<Func<ChangeLogDto, bool>> GetFilter()
        {
            // Null entries are ignored, so a selection holding only nulls yields no predicate, the
            // same as an empty selection.
            if (Selected is not null && Selected.Where(w => w is not null).Count() > 0)
            {
                // Matches any shared TagId: an entry tagged {1, 4} with tags {4, 7} selected
                // intersects on 4 and passes.
                return x => x.ProjectTags != null &&
                x.ProjectTags
                    .Select(s => s.TagId)
                    .Intersect(Selected.Where(w => w != null).Select(s => s.TagId)).Any();

            }
            return null;
        }

        private Task<IEnumerable<ProjectTagDto>> Search(string searchText)
        {
            IQueryable<ProjectTagDto> query = List.AsQueryable();
            // Blank or whitespace text returns the whole list, which lets the dropdown show every
            // tag on focus.
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                // The query runs over an in-memory list, so this is an ordinal, case-sensitive
                // substring match.
                query = query.Where(w => w.Name.Contains(searchText));
            }
            return Task.FromResult(query.AsEnumerable());
        }

        private ProjectTagDto FilterBindConverter(ProjectTagDto dto) => dto;

        private async Task FilterValuesChanged(IList<ProjectTagDto> result)
        {
            // The selection is stored before the root refreshes so that GetFilter sees the new
            // tags.
            Selected = result;
            if (SelectionChanged.HasDelegate)
            {
                await SelectionChanged.InvokeAsync();
            }
            await Root.Refresh(false);
        }
    }
}
