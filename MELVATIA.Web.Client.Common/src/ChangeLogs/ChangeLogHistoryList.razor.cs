/*
 * Renders a history table of change-tracking records passed in by the parent, built directly with
 * RenderTreeBuilder calls instead of Razor markup. OnInitialized caches reflected property
 * metadata, which BuildRenderTree reads to turn property names into header labels. Until the list
 * parameter is set, only a busy indicator is drawn. After that, a SmartishTable Root wraps a table
 * with sortable headers, a filter row, a repeater body listing each record's property changes, and
 * a pager footer, and the Root instance is captured into a field once it has rendered.
 */
using MELVATIA.Common;
using MELVATIA.Infrastructure.Dtos;
using MELVATIA.Web.Client.Common.DateTimeHelpers;
using MELVATIA.Web.Client.Common.Helpers;
using MELVATIA.Web.Client.Common.SmartishTableHelpers;
using MELVATIA.Web.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SmartishTable;
using SmartishTable.Filters;
using SmartishTable.Paging;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;

namespace MELVATIA.Web.Client.Common.ChangeLogs
{
    public class ChangeLogHistoryList : ComponentBase
    {
        /// <summary>
        /// A null value means the data is still loading, so BuildRenderTree shows the busy
        /// indicator instead. An empty list still renders the full table, with the EmptyResult row
        /// in the body.
        /// </summary>
        [Parameter]
        public List<EntityChangeTrackerDto> list { get; set; }
        /// <summary>
        /// Set in OnInitialized, which runs before the first BuildRenderTree, so it is never null
        /// when GetLabelName reads it for the header text.
        /// </summary>
        private List<PropertyInfo> dtoProperties;
        /// <summary>
        /// Filled by the reference capture at the end of BuildRenderTree, so it is still null while
        /// the first render is being built.
        /// </summary>
        private Root<EntityChangeTrackerDto> smartishTable;

        protected override void OnInitialized()
        {
            dtoProperties = PropertyReflections.EntityChangeTrackerDtoProperties;
        }

        /// <summary>
        /// The sequence numbers are literal constants in source order, and Blazor's diffing matches
        /// frames by them, so each call site keeps its own fixed number. A new element needs a new
        /// unique number rather than a computed one. The busy branch uses 0 and the table starts at
        /// 1, so switching from loading to loaded replaces the whole subtree.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (list == null)
            {
                builder.OpenComponent<BusyIndicator>(0);
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "condensedArea");
            builder.OpenComponent<Root<EntityChangeTrackerDto>>(3);
            // The Sort, filter, Repeater and Pagination components nested in ChildContent all work
            // on this one data source through the enclosing Root.
            builder.AddAttribute(4, "Data", list);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(table =>
            {
                table.OpenElement(6, "table");
                table.AddAttribute(7, "class", "table DCIstyled-table");

                table.OpenElement(8, "thead");
                table.OpenElement(9, "tr");

                table.OpenComponent<Sort<EntityChangeTrackerDto>>(10);
                // Field is a property selector boxed to object, which tells Sort which value to
                // order by. The filter components below use the same form.
                table.AddAttribute(11, "Field", (Expression<Func<EntityChangeTrackerDto, object>>)(o => o.CreatedByName));
                table.AddAttribute(12, "class", "canSelect colSmall");
                table.AddAttribute(13, "ChildContent", (RenderFragment)(header =>
                    header.AddContent(14, PropertyReflections.GetLabelName(dtoProperties, "CreatedByName", false))));
                table.CloseComponent();

                table.OpenComponent<Sort<EntityChangeTrackerDto>>(15);
                table.AddAttribute(16, "Field", (Expression<Func<EntityChangeTrackerDto, object>>)(o => o.CreatedDateTime));
                // Default with Descending makes the initial order newest change first, before the
                // user clicks any header.
                table.AddAttribute(17, "Default", true);
                table.AddAttribute(18, "Descending", true);
                table.AddAttribute(19, "class", "canSelect colSmall");
                table.AddAttribute(20, "ChildContent", (RenderFragment)(header =>
                    header.AddContent(21, PropertyReflections.GetLabelName(dtoProperties, "CreatedDateTime", false))));
                table.CloseComponent();

                // The Data column is a plain th with no Sort wrapper, so it can't be sorted.
                table.OpenElement(22, "th");
                table.AddContent(23, PropertyReflections.GetLabelName(dtoProperties, "Data", false));
                table.CloseElement();
                table.CloseElement();

                // The second header row puts a filter under each column: a name search, a
                // Start/End date range, and an empty cell under Data.
                table.OpenElement(24, "tr");
                table.OpenElement(25, "td");
                table.OpenComponent<FilterString<EntityChangeTrackerDto>>(26);
                table.AddAttribute(27, "Field", (Expression<Func<EntityChangeTrackerDto, object>>)(x => x.CreatedByName));
                // Contains matches the typed text anywhere in the creator's name.
                table.AddAttribute(28, "Operator", StringOperators.Contains);
                table.AddAttribute(29, "ChildContent", (RenderFragment<FilterContext<string>>)(filterContext => input =>
                {
                    input.OpenElement(30, "input");
                    input.AddAttribute(31, "type", "text");
                    input.AddAttribute(32, "placeholder", "Search...");
                    input.AddAttribute(33, "class", "form-control form-control-sm");
                    input.AddAttribute(34, "value", BindConverter.FormatValue(filterContext.FilterValue));
                    // Binding oninput rather than onchange updates FilterValue on every keystroke,
                    // so the rows refilter while the user types. SetUpdatesAttributeName tells
                    // Blazor that this event changes the value attribute, which keeps the rendered
                    // value in step with the DOM.
                    input.AddAttribute(35, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => filterContext.FilterValue = value, filterContext.FilterValue));
                    input.SetUpdatesAttributeName("value");
                    input.CloseElement();
                }));
                table.CloseComponent();
                table.CloseElement();

                table.OpenElement(36, "td");
                table.OpenElement(37, "div");
                table.AddAttribute(38, "class", "mb-1 row");
                table.AddMarkupContent(39, "<label class=\"col-auto col-form-label\">Start</label>");
                table.OpenElement(40, "div");
                table.AddAttribute(41, "class", "col");
                table.OpenComponent<FilterDatesTimes<EntityChangeTrackerDto, DateTimeOffset?>>(42);
                table.AddAttribute(43, "Field", (Expression<Func<EntityChangeTrackerDto, object>>)(x => x.CreatedDateTime));
                // The Start and End filters both use CreatedDateTime, with >= and <= operators,
                // which together give an inclusive range. The input picks a date only, so the End
                // bound is moved to that day's last moment, keeping later changes on the same day.
                table.AddAttribute(44, "Operator", DateTimeOperators.GreaterThanOrEqual);
                table.AddAttribute(45, "ChildContent", (RenderFragment<FilterContext<DateTimeOffset?>>)(filterContext => input =>
                {
                    input.OpenElement(46, "input");
                    input.AddAttribute(47, "type", "date");
                    input.AddAttribute(48, "placeholder", "Start Date...");
                    input.AddAttribute(49, "class", "form-control form-control-sm");
                    // HTML date inputs exchange values as yyyy-MM-dd, so the same format and
                    // invariant culture are used here and in the binder. This way the picked day
                    // parses back into FilterValue whatever the user's locale is.
                    input.AddAttribute(50, "value", BindConverter.FormatValue(filterContext.FilterValue, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    input.AddAttribute(51, "onchange", EventCallback.Factory.CreateBinder(this, (DateTimeOffset? value) => filterContext.FilterValue = value, filterContext.FilterValue, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    input.SetUpdatesAttributeName("value");
                    input.CloseElement();
                }));
                table.CloseComponent();
                table.CloseElement();
                table.CloseElement();

                table.OpenElement(52, "div");
                table.AddAttribute(53, "class", "row");
                table.AddMarkupContent(54, "<label class=\"col-auto col-form-label\">End&nbsp;</label>");
                table.OpenElement(55, "div");
                table.AddAttribute(56, "class", "col");
                table.OpenComponent<FilterDatesTimes<EntityChangeTrackerDto, DateTimeOffset?>>(57);
                table.AddAttribute(58, "Field", (Expression<Func<EntityChangeTrackerDto, object>>)(x => x.CreatedDateTime));
                table.AddAttribute(59, "Operator", DateTimeOperators.LessThanOrEqual);
                table.AddAttribute(60, "ChildContent", (RenderFragment<FilterContext<DateTimeOffset?>>)(filterContext => input =>
                {
                    input.OpenElement(61, "input");
                    input.AddAttribute(62, "type", "date");
                    input.AddAttribute(63, "name", "End Date...");
                    input.AddAttribute(64, "class", "form-control form-control-sm");
                    // FilterValue for End holds the last tick of the picked day, for example
                    // midnight moved to 23:59:59.9999999. That still formats to the same
                    // yyyy-MM-dd, so the input keeps showing the day the user chose.
                    input.AddAttribute(65, "value", BindConverter.FormatValue(filterContext.FilterValue, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    // The null-conditional keeps a cleared input as null instead of shifting it.
                    input.AddAttribute(66, "onchange", EventCallback.Factory.CreateBinder(this, (DateTimeOffset? value) => filterContext.FilterValue = value?.AddDays(1).AddTicks(-1), filterContext.FilterValue, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    input.SetUpdatesAttributeName("value");
                    input.CloseElement();
                }));
                table.CloseComponent();
                table.CloseElement();
                table.CloseElement();
                table.CloseElement();

                // There is no filter under the Data column, but an empty cell keeps the filter row
                // aligned with the three headers.
                table.AddMarkupContent(67, "<td></td>");
                table.CloseElement();
                table.CloseElement();

                table.OpenElement(68, "tbody");
                table.OpenComponent<Repeater<EntityChangeTrackerDto>>(69);
                // For each record, the Repeater renders this fragment with row.Item set to that
                // record and produces one tr per record.
                table.AddAttribute(70, "ChildContent", (RenderFragment<Repeater<EntityChangeTrackerDto>.RepeaterContext>)(row => cells =>
                {
                    cells.OpenElement(71, "tr");
                    cells.AddAttribute(72, "class", "hover");

                    cells.OpenElement(73, "td");
                    cells.AddContent(74, row.Item.CreatedByName);
                    cells.CloseElement();

                    cells.OpenElement(75, "td");
                    // The time is converted to local time before the project's formatter runs, so
                    // the viewer sees it on their own clock.
                    cells.AddContent(76, ((EntityChangeTrackerBase)row.Item).CreatedDateTime.ToLocalTime().ToMELVATIADateTimeString());
                    cells.CloseElement();

                    cells.OpenElement(77, "td");
                    // Each property change in the record gets its own div and
                    // PropertyChangeTracker, stacked inside the single Data cell. A record with no
                    // changes leaves the cell empty.
                    foreach (var change in row.Item.DataObj.PropertyChanges)
                    {
                        cells.OpenElement(78, "div");
                        cells.OpenComponent<EntityChangeTracking.PropertyChangeTracker>(79);
                        cells.AddAttribute(80, "Dto", change);
                        cells.CloseComponent();
                        cells.CloseElement();
                    }
                    cells.CloseElement();

                    cells.CloseElement();
                }));
                // Rendered by the Repeater in place of rows when there are no records to show.
                table.AddAttribute(81, "EmptyResult", (RenderFragment)(empty =>
                {
                    empty.OpenComponent<EmptyDataRow>(82);
                    empty.CloseComponent();
                }));
                table.CloseComponent();
                table.CloseElement();

                table.OpenElement(83, "tfoot");
                table.OpenElement(84, "tr");
                table.OpenElement(85, "td");
                // The span of 3 matches the three columns, so the pager stretches across the full
                // table width.
                table.AddAttribute(86, "colspan", "3");
                table.OpenComponent<Pagination>(87);
                table.AddAttribute(88, "ChildContent", (RenderFragment<Paginator>)(pager => footer =>
                {
                    footer.OpenComponent<SmartishTablePager>(89);
                    footer.AddAttribute(90, "Paginator", pager);
                    footer.CloseComponent();
                }));
                table.CloseComponent();
                table.CloseElement();
                table.CloseElement();
                table.CloseElement();

                table.CloseElement();
            }));
            // The reference capture has to follow every AddAttribute for this component and come
            // before CloseComponent, because Blazor rejects attributes added after other frames.
            builder.AddComponentReferenceCapture(91, component => smartishTable = (Root<EntityChangeTrackerDto>)component);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
