/*
 * Renders a project's change logs as virtualized cards inside a SmartishTable Root, with a
 * collapsible panel of sort and filter controls and a totals display, building the render tree by
 * hand instead of from Razor markup. OnInitializedAsync resolves the user, builds the string
 * filter operators from reflected DTO properties, sorts the list and appends one blank card for
 * new entries. The filter components are captured by reference while rendering, and
 * PopulateFilterText and ResetFilters later read them to build the "Active Filters" text. Cards
 * report back through callbacks: cost changes are forwarded to the parent, and edits to the blank
 * card lead to another blank card once none is left. UpdateListDataDtoWithIds copies database ids
 * into lookup entries that were created on the client with an id of zero.
 */
using MELVATIA.Common.Constants;
using MELVATIA.Common.Enums;
using MELVATIA.Common.UserIdentity;
using MELVATIA.Infrastructure.Dtos;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Infrastructure.Dtos.ChangeOrders;
using MELVATIA.Infrastructure.Dtos.Gateway;
using MELVATIA.Infrastructure.Dtos.PnB.Proposals;
using MELVATIA.Infrastructure.Dtos.Projects;
using MELVATIA.Web.Client.Common.ChangeLogs.Filters;
using MELVATIA.Web.Client.Common.Layouts;
using MELVATIA.Web.Client.Common.Shared;
using MELVATIA.Web.Common;
using MELVATIA.Web.Common.UserIdentity;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using SmartishTable;
using SmartishTable.Filters;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Reflection;

namespace MELVATIA.Web.Client.Common.ChangeLogs
{
  /// <summary>
  /// ListData is used without a null check when the filter panel renders and whenever a blank card
  /// is created, so a caller that passes Dto must also pass ListData.
  /// </summary>
  public class ChangeLogList : ComponentBase
  {
    #region Cascading Parameters

    /// <summary>
    /// When a layout cascades in, its UserInfo is reused and the authentication state is never
    /// awaited.
    /// </summary>
    [CascadingParameter(Name = "Layout")]
    public MainLayoutSideBarNav Layout { get; set; }

    #endregion Cascading Parameters

    #region Private Fields

    /// <summary>
    /// FilterText is compared to this exact text to decide the alert styling, whether the reset
    /// button shows, and whether filtered totals render.
    /// </summary>
    private const string NoFilterSetText = "No Filters Selected";

    private UserClaimBuilder userInfo = default!;
    /// <summary>
    /// Keyed by DTO property name and built once in OnInitializedAsync; the render code indexes it
    /// with "ProposedChangeOrderNumber", "ChangeLogNumber" and "Description", so those keys must be
    /// present.
    /// </summary>
    private Dictionary<string, StringOperators> stringOperators = default!;
    /// <summary>
    /// Set by the reference capture on the Root component in BuildRenderTree; its DisplayList feeds
    /// both the Virtualize list and the filtered totals.
    /// </summary>
    private Root<ChangeLogDto> smartishTable;
    /// <summary>
    /// Passed with the table's display list to FinancialsDto.GetTotals each time
    /// FilteredFinancialsDto is read.
    /// </summary>
    private FinancialsDto filteredFinancialsDto = default!;
    /// <summary>
    /// Sort direction read by SortChangeLogs and by the sort button's icon; flipped only by
    /// ToggleSortOrder.
    /// </summary>
    private bool SortAsc;
    /// <summary>
    /// Backing field for SelectedSortBy; OnInitializedAsync writes it directly so that the setter
    /// does not sort, then sorts once itself.
    /// </summary>
    private SortByEnum selectedSortBy;

    #region Enum Definitions

    /// <summary>
    /// The sort select shows one option for each member, labelled with its Display name, and
    /// SortChangeLogs has one case for each member, so a new member needs both an option label and
    /// a case.
    /// </summary>
    private enum SortByEnum : byte
    {
      [Display(Name = "PCO #")]
      ProposedChangeOrderNumber,

      [Display(Name = "Change Log #")]
      ChangeLogNumber,

      [Display(Name = "Estimated Cost ")]
      EstimatedCost,

      [Display(Name = "Estimated Labor Cost")]
      EstimatedLaborCost,

      [Display(Name = "Estimated Labor Hours")]
      EstimatedLaborHours,

      [Display(Name = "Submitted Price")]
      SubmittedPrice,

      [Display(Name = "Project Type")]
      ProjectType,

      [Display(Name = "Description")]
      Description,

      [Display(Name = "Status")]
      Status,
    }

    #endregion Enum Definitions

    #endregion Private Fields

    #region Parameters

    /// <summary>
    /// Copied onto every blank change log created by CreateChangeLogDto.
    /// </summary>
    [Parameter]
    public int projectId { get; set; }

    /// <summary>
    /// The component changes this object in place: it appends the blank card and replaces
    /// ChangeLogs with a newly ordered list whenever the sort changes.
    /// </summary>
    [Parameter, EditorRequired]
    public ProjectChangeLogsDto Dto { get; set; }

    /// <summary>
    /// Keyed by ChangeLogId; each saved card receives its matching entry so it can compare against
    /// the values it was loaded with.
    /// </summary>
    [Parameter, EditorRequired]
    public Dictionary<int, ChangeLogDto> DtoOriginal { get; set; }

    /// <summary>
    /// Lookup lists for the filters and cards; its CostCodes seed every blank card.
    /// </summary>
    [Parameter]
    public ChangeLogListDataDto ListData { get; set; }

    /// <summary>
    /// When true, the customer filter is rendered and its selection is included in the filter text.
    /// </summary>
    [Parameter]
    public bool UseProposalData { get; set; }

    /// <summary>
    /// When true, the change order filter is left out and the pre-contract status set is offered.
    /// </summary>
    [Parameter]
    public bool UsePreContractData { get; set; }

    /// <summary>When changelog costs are updated it triggers the parent to reload project stats</summary>
    [Parameter]
    public EventCallback ChangeLogCalculationUpdate { get; set; }

    /// <summary>
    /// Disables the fieldset that wraps the cards, so card inputs become read-only while the filter
    /// panel above stays usable.
    /// </summary>
    [Parameter]
    public bool IsReadonly { get; set; } = false;
    /// <summary>
    /// Reflected ChangeLogDto properties, used only to build stringOperators.
    /// </summary>
    private readonly List<PropertyInfo> dtoProperties = PropertyReflections.ChangeLogDtoProperties;

    #endregion Parameters

    #region Cascading Properties

    /// <summary>
    /// Awaited only when no Layout cascades in.
    /// </summary>
    [CascadingParameter]
    private Task<AuthenticationState> authenticationStateTask { get; set; } = default!;
    #endregion Cascading Properties

    #region Private Properties

    /// <summary>
    /// Human-readable summary of active filters, rebuilt by PopulateFilterText.
    /// </summary>
    private string FilterText { get; set; } = NoFilterSetText;
    /// <summary>
    /// Only toggles a d-none class, so the filter components stay rendered while hidden and keep
    /// both their references and their values.
    /// </summary>
    private bool ShowFilterSelections { get; set; } = false;
    /// <summary>
    /// These captured references stay null until the filter panel renders, which happens only when
    /// ShowFilters is true; PopulateFilterText and ResetFilters depend on them.
    /// </summary>
    private ChangeLogProjectTypeFilter ProjectTypeFilters { get; set; } = default!;
    private ChangeLogCustomerFilter CustomerFilters { get; set; } = default!;
    private ChangeLogStatusFilter StatusFilters { get; set; } = default!;
    private ChangeLogTagsFilter TagsFilter { get; set; } = default!;

    /// <summary>
    /// Recomputed on every read from the table's current display list, so the totals follow the
    /// filters without being stored.
    /// </summary>
    private FinancialsDto FilteredFinancialsDto
    {
      get => FinancialsDto.GetTotals(filteredFinancialsDto, smartishTable?.DisplayList);
    }

    #endregion Private Properties

    #region Public Properties

    /// <summary>
    /// When false, none of the filter controls are rendered, so none of the filter references are
    /// captured.
    /// </summary>
    [Parameter]
    public bool ShowFilters { get; set; } = true;

    /// <summary>
    /// Bound to the sort select; the list is re-sorted only when the value actually changes.
    /// </summary>
    private SortByEnum SelectedSortBy
    {
      get => selectedSortBy;
      set
      {
        if (selectedSortBy != value)
        {
          selectedSortBy = value;
          SortChangeLogs();
        }
      }
    }
    /// <summary>
    /// Captured from the FilterString components; their Context.FilterValue is the text the user
    /// typed.
    /// </summary>
    private FilterString<ChangeLogDto> proposedChangeOrderNumberFilter { get; set; }
    private FilterString<ChangeLogDto> changeLogNumberFilter { get; set; }
    private FilterString<ChangeLogDto> descriptionFilter { get; set; }
    /// <summary>
    /// Captured only when UsePreContractData is false, because only then is the change order filter
    /// rendered.
    /// </summary>
    private FilterString<ChangeLogDto> changeOrderFilter { get; set; }

    #endregion Public Properties

    #region Public Methods

    /// <summary>
    /// The order matters: user info first, then operators, then the initial sort, and the blank
    /// card last so it sits at the end of the freshly sorted list.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
      if (Layout != null)
      {
        userInfo = Layout.UserInfo;
      }
      else
      {
        AuthenticationState authstat = await authenticationStateTask;
        userInfo = new UserClaimBuilder(authstat.User);
      }

      // Must run before the first render, because the filter inputs look up their operators in
      // this dictionary.
      stringOperators = SmartishTableHelpers.GetStringOperatorsForTypeProperties(dtoProperties);

      selectedSortBy = SortByEnum.ProposedChangeOrderNumber;
      SortAsc = true;
      SortChangeLogs();

      if (Dto != null)
      {
        // Starts the list with one empty card for entering a new change log; TriggerNewCardCheck
        // adds more as needed.
        Dto.ChangeLogs.Add(CreateChangeLogDto());
      }
    }

    /// <summary>
    /// Sequence numbers are fixed literals for each position in the tree so the renderer can diff
    /// correctly; the same number is reused for every iteration of a loop. Nothing renders while
    /// Dto is null.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
      if (Dto != null)
      {
        builder.OpenComponent<Root<ChangeLogDto>>(0);
        // Passes the current ChangeLogs list; because a sort replaces the list, each re-render
        // hands the table the newly ordered one.
        builder.AddAttribute(1, "Items", Dto.ChangeLogs);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(tableBuilder =>
        {
          if (ShowFilters)
          {
            tableBuilder.OpenElement(3, "span");
            tableBuilder.AddAttribute(4, "class", "btn btn-expandcollapse btn-sm removebtnGlow pe-auto opacity-100");
            tableBuilder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowHideFilterSelections));
            tableBuilder.OpenElement(6, "i");
            // The chevron points right while the filters are collapsed and down while they are
            // open.
            tableBuilder.AddAttribute(7, "class", $"fa-solid fa-fw fa-angle-{(!ShowFilterSelections ? "right" : "down")}");
            tableBuilder.CloseElement();
            tableBuilder.AddContent(8, " ");
            tableBuilder.AddContent(9, ShowFilterSelections ? "Hide Filters" : "Show Filters");
            tableBuilder.CloseElement();

            tableBuilder.OpenElement(10, "div");
            tableBuilder.AddAttribute(11, "class", "condensedArea card card-body pt-1 px-0");

            tableBuilder.OpenElement(12, "div");
            // The panel is hidden with CSS rather than removed, so the filters keep working while
            // it is closed.
            tableBuilder.AddAttribute(13, "class", $"p-3 {(ShowFilterSelections ? "" : "d-none")}");

            tableBuilder.OpenElement(14, "div");
            tableBuilder.AddAttribute(15, "class", "row mb-3");
            tableBuilder.OpenElement(16, "div");
            tableBuilder.AddAttribute(17, "class", "col-sm-6 col-lg-4");
            tableBuilder.OpenElement(18, "div");
            tableBuilder.AddAttribute(19, "class", "form-group");
            tableBuilder.AddMarkupContent(20, "<label for=\"SelectedSortBy\">Sort By</label>");
            tableBuilder.OpenElement(21, "div");
            tableBuilder.AddAttribute(22, "class", "input-group");

            tableBuilder.OpenElement(23, "select");
            tableBuilder.AddAttribute(24, "class", "form-select");
            // Standard two-way binding: the value is formatted for the select, and the change
            // binder writes back through the SelectedSortBy setter, which triggers a re-sort.
            tableBuilder.AddAttribute(25, "value", BindConverter.FormatValue(SelectedSortBy));
            tableBuilder.AddAttribute(26, "onchange", EventCallback.Factory.CreateBinder<SortByEnum>(this, value => SelectedSortBy = value, SelectedSortBy));
            tableBuilder.SetUpdatesAttributeName("value");
            foreach (SortByEnum item in EnumExtensions.GetList(SortByEnum.ProposedChangeOrderNumber))
            {
              tableBuilder.OpenElement(27, "option");
              tableBuilder.AddAttribute(28, "value", item);
              tableBuilder.AddContent(29, item.GetDisplayName());
              tableBuilder.CloseElement();
            }
            tableBuilder.CloseElement();

            tableBuilder.OpenElement(30, "button");
            tableBuilder.AddAttribute(31, "type", "button");
            tableBuilder.AddAttribute(32, "class", "btn btn-sm btn-primary");
            // Flips the direction and re-sorts with the same sort field.
            tableBuilder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ToggleSortOrder(); }));
            tableBuilder.OpenElement(34, "i");
            tableBuilder.AddAttribute(35, "class", $"fa-fw fa-solid {(SortAsc ? "fa-sort-alpha-down" : "fa-sort-alpha-up")}");
            tableBuilder.CloseElement();
            tableBuilder.CloseElement();

            tableBuilder.CloseElement();
            tableBuilder.CloseElement();
            tableBuilder.CloseElement();
            tableBuilder.CloseElement();

            tableBuilder.OpenElement(36, "div");
            tableBuilder.AddAttribute(37, "class", "row gx-1");

            tableBuilder.OpenElement(38, "div");
            tableBuilder.AddAttribute(39, "class", "col-md-6 col-lg-4 col-xxl-2");
            tableBuilder.AddMarkupContent(40, "<label for=\"SearchProjectType\">Project Type</label>");
            tableBuilder.OpenComponent<ChangeLogProjectTypeFilter>(41);
            tableBuilder.AddAttribute(42, "List", ListData.ProjectTypes);
            tableBuilder.AddAttribute(43, "SelectionChanged", EventCallback.Factory.Create(this, PopulateFilterText));
            // Captures the component so PopulateFilterText can read its selected ids.
            tableBuilder.AddComponentReferenceCapture(44, value => ProjectTypeFilters = (ChangeLogProjectTypeFilter)value);
            tableBuilder.CloseComponent();
            tableBuilder.CloseElement();

            tableBuilder.OpenElement(45, "div");
            tableBuilder.AddAttribute(46, "class", "col-md-6 col-lg-4 col-xxl-2");
            tableBuilder.AddMarkupContent(47, "<label for=\"SearchProposedChangeOrderNumber\">PCO #</label>");
            tableBuilder.OpenComponent<FilterString<ChangeLogDto>>(48);
            // Field names the DTO property to filter on, and the operator comes from the
            // reflection-built dictionary for that same property.
            tableBuilder.AddAttribute(49, "Field", (Expression<Func<ChangeLogDto, object>>)(x => x.ProposedChangeOrderNumber));
            tableBuilder.AddAttribute(50, "Operator", stringOperators["ProposedChangeOrderNumber"]);
            // oninput writes each keystroke into FilterValue, and the later keyup handler rebuilds
            // FilterText, so the summary already sees the new value.
            tableBuilder.AddAttribute(51, "ChildContent", (RenderFragment<FilterContext<string>>)(filterContext => inputBuilder =>
            {
              inputBuilder.OpenElement(52, "input");
              inputBuilder.AddAttribute(53, "type", "text");
              inputBuilder.AddAttribute(54, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, PopulateFilterText));
              inputBuilder.AddAttribute(55, "id", "SearchProposedChangeOrderNumber");
              inputBuilder.AddAttribute(56, "class", "form-control");
              inputBuilder.AddAttribute(57, "value", BindConverter.FormatValue(filterContext.FilterValue));
              inputBuilder.AddAttribute(58, "oninput", EventCallback.Factory.CreateBinder(this, value => filterContext.FilterValue = value, filterContext.FilterValue));
              inputBuilder.SetUpdatesAttributeName("value");
              inputBuilder.CloseElement();
            }));
            tableBuilder.AddComponentReferenceCapture(59, value => proposedChangeOrderNumberFilter = (FilterString<ChangeLogDto>)value);
            tableBuilder.CloseComponent();
            tableBuilder.CloseElement();

            tableBuilder.OpenElement(60, "div");
            tableBuilder.AddAttribute(61, "class", "col-md-6 col-lg-4 col-xxl-2");
            tableBuilder.AddMarkupContent(62, "<label for=\"SearchChangeLogNumber\">Change #</label>");
            tableBuilder.OpenComponent<FilterString<ChangeLogDto>>(63);
            tableBuilder.AddAttribute(64, "Field", (Expression<Func<ChangeLogDto, object>>)(x => x.ChangeLogNumber));
            tableBuilder.AddAttribute(65, "Operator", stringOperators["ChangeLogNumber"]);
            tableBuilder.AddAttribute(66, "ChildContent", (RenderFragment<FilterContext<string>>)(filterContext => inputBuilder =>
            {
              inputBuilder.OpenElement(67, "input");
              inputBuilder.AddAttribute(68, "type", "text");
              inputBuilder.AddAttribute(69, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, PopulateFilterText));
              inputBuilder.AddAttribute(70, "id", "SearchChangeLogNumber");
              inputBuilder.AddAttribute(71, "class", "form-control");
              inputBuilder.AddAttribute(72, "value", BindConverter.FormatValue(filterContext.FilterValue));
              inputBuilder.AddAttribute(73, "oninput", EventCallback.Factory.CreateBinder(this, value => filterContext.FilterValue = value, filterContext.FilterValue));
              inputBuilder.SetUpdatesAttributeName("value");
              inputBuilder.CloseElement();
            }));
            tableBuilder.AddComponentReferenceCapture(74, value => changeLogNumberFilter = (FilterString<ChangeLogDto>)value);
            tableBuilder.CloseComponent();
            tableBuilder.CloseElement();

            tableBuilder.OpenElement(75, "div");
            tableBuilder.AddAttribute(76, "class", "col-md-6 col-lg-4 col-xxl-2");
            tableBuilder.AddMarkupContent(77, "<label for=\"SearchDescription\">Description</label>");
            tableBuilder.OpenComponent<FilterString<ChangeLogDto>>(78);
            tableBuilder.AddAttribute(79, "Field", (Expression<Func<ChangeLogDto, object>>)(x => x.Description));
            tableBuilder.AddAttribute(80, "Operator", stringOperators["Description"]);
            tableBuilder.AddAttribute(81, "ChildContent", (RenderFragment<FilterContext<string>>)(filterContext => inputBuilder =>
            {
              inputBuilder.OpenElement(82, "input");
              inputBuilder.AddAttribute(83, "type", "text");
              inputBuilder.AddAttribute(84, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, PopulateFilterText));
              inputBuilder.AddAttribute(85, "id", "SearchDescription");
              inputBuilder.AddAttribute(86, "class", "form-control");
              inputBuilder.AddAttribute(87, "value", BindConverter.FormatValue(filterContext.FilterValue));
              inputBuilder.AddAttribute(88, "oninput", EventCallback.Factory.CreateBinder(this, value => filterContext.FilterValue = value, filterContext.FilterValue));
              inputBuilder.SetUpdatesAttributeName("value");
              inputBuilder.CloseElement();
            }));
            tableBuilder.AddComponentReferenceCapture(89, value => descriptionFilter = (FilterString<ChangeLogDto>)value);
            tableBuilder.CloseComponent();
            tableBuilder.CloseElement();

            tableBuilder.OpenElement(90, "div");
            tableBuilder.AddAttribute(91, "class", "col-md-6 col-lg-4 col-xxl-2");
            // Dto.ProposalListDto is used here without a null check, so UseProposalData requires
            // proposal data to be present.
            if (UseProposalData)
            {
              tableBuilder.AddMarkupContent(92, "<label for=\"SearchCustomer\">Customer</label>");
              tableBuilder.OpenComponent<ChangeLogCustomerFilter>(93);
              tableBuilder.AddAttribute(94, "List", Dto.ProposalListDto.ProposalDtos);
              tableBuilder.AddAttribute(95, "SelectionChanged", EventCallback.Factory.Create(this, PopulateFilterText));
              tableBuilder.AddComponentReferenceCapture(96, value => CustomerFilters = (ChangeLogCustomerFilter)value);
              tableBuilder.CloseComponent();
            }

            // This filter reaches through SelectedChangeOrder to ExternalChangeOrderNumber and
            // uses the default operator instead of a dictionary lookup.
            if (!UsePreContractData)
            {
              tableBuilder.AddMarkupContent(97, "<label for=\"SearchChangeOrder\">Change Order</label>");
              tableBuilder.OpenComponent<FilterString<ChangeLogDto>>(98);
              tableBuilder.AddAttribute(99, "Field", (Expression<Func<ChangeLogDto, object>>)(x => x.SelectedChangeOrder.ExternalChangeOrderNumber));
              tableBuilder.AddAttribute(100, "Operator", default(StringOperators));
              tableBuilder.AddAttribute(101, "ChildContent", (RenderFragment<FilterContext<string>>)(filterContext => inputBuilder =>
              {
                inputBuilder.OpenElement(102, "input");
                inputBuilder.AddAttribute(103, "type", "text");
                inputBuilder.AddAttribute(104, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, PopulateFilterText));
                inputBuilder.AddAttribute(105, "id", "SearchChangeOrder");
                inputBuilder.AddAttribute(106, "class", "form-control");
                inputBuilder.AddAttribute(107, "value", BindConverter.FormatValue(filterContext.FilterValue));
                inputBuilder.AddAttribute(108, "oninput", EventCallback.Factory.CreateBinder(this, value => filterContext.FilterValue = value, filterContext.FilterValue));
                inputBuilder.SetUpdatesAttributeName("value");
                inputBuilder.CloseElement();
              }));
              tableBuilder.AddComponentReferenceCapture(109, value => changeOrderFilter = (FilterString<ChangeLogDto>)value);
              tableBuilder.CloseComponent();
            }
            tableBuilder.CloseElement();

            tableBuilder.OpenElement(110, "div");
            tableBuilder.AddAttribute(111, "class", "col-md-6 col-lg-4 col-xxl-2");
            tableBuilder.AddMarkupContent(112, "<label for=\"SearchStatus\">Status</label>");
            tableBuilder.OpenComponent<ChangeLogStatusFilter>(113);
            // Only statuses allowed for the current contract phase are offered.
            tableBuilder.AddAttribute(114, "List", GetLookupStatuses());
            tableBuilder.AddAttribute(115, "SelectionChanged", EventCallback.Factory.Create(this, PopulateFilterText));
            tableBuilder.AddComponentReferenceCapture(116, value => StatusFilters = (ChangeLogStatusFilter)value);
            tableBuilder.CloseComponent();
            tableBuilder.CloseElement();

            tableBuilder.OpenElement(117, "div");
            tableBuilder.AddAttribute(118, "class", "col-md-6 col-lg-4 col-xxl-2");
            tableBuilder.AddMarkupContent(119, "<label for>Tag</label>");
            tableBuilder.OpenComponent<ChangeLogTagsFilter>(120);
            tableBuilder.AddAttribute(121, "List", ListData.Tags);
            tableBuilder.AddAttribute(122, "SelectionChanged", EventCallback.Factory.Create(this, PopulateFilterText));
            tableBuilder.AddComponentReferenceCapture(123, value => TagsFilter = (ChangeLogTagsFilter)value);
            tableBuilder.CloseComponent();
            tableBuilder.CloseElement();

            tableBuilder.CloseElement();
            tableBuilder.CloseElement();

            tableBuilder.OpenElement(124, "div");
            // The warning style appears only once some filter is active.
            tableBuilder.AddAttribute(125, "class", $"{(FilterText != NoFilterSetText ? "alert-warning" : "")} alert text-center mb-0");
            tableBuilder.AddAttribute(126, "role", "alert");
            tableBuilder.AddMarkupContent(127, "Active Filters: ");
            tableBuilder.AddContent(128, FilterText);
            tableBuilder.AddMarkupContent(129, "\n\n          &nbsp;\n");
            // The reset button is shown only while at least one filter is active.
            if (FilterText != NoFilterSetText)
            {
              tableBuilder.OpenElement(130, "button");
              tableBuilder.AddAttribute(131, "type", "button");
              tableBuilder.AddAttribute(132, "class", "btn btn-secondary resetFilter");
              tableBuilder.AddAttribute(133, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilters));
              tableBuilder.AddMarkupContent(134, "\n              Reset Filters   <i class=\"fa-fw fa-solid fa-remove\"></i>");
              tableBuilder.CloseElement();
            }
            tableBuilder.CloseElement();

            // Filtered totals are shown only when a filter is active and the table has produced a
            // display list.
            if (FilterText != NoFilterSetText)
            {
              if (smartishTable?.DisplayList != null)
              {
                tableBuilder.OpenComponent<FinancialDisplay>(135);
                tableBuilder.AddAttribute(136, "Dto", FilteredFinancialsDto);
                tableBuilder.CloseComponent();
              }
            }
            tableBuilder.CloseElement();
          }

          tableBuilder.OpenElement(137, "fieldset");
          // A disabled fieldset disables every form control inside it, which is how IsReadonly
          // reaches all the cards.
          tableBuilder.AddAttribute(138, "disabled", IsReadonly);
          // Only the visible cards plus 3 overscan cards on each side are rendered; 215 is the
          // estimated card height in pixels that Virtualize uses to size the scroll area.
          tableBuilder.OpenComponent<Virtualize<ChangeLogDto>>(139);
          tableBuilder.AddAttribute(140, "Items", smartishTable.DisplayList);
          tableBuilder.AddAttribute(141, "OverscanCount", 3);
          tableBuilder.AddAttribute(142, "ItemSize", 215f);
          tableBuilder.AddAttribute(143, "ChildContent", (RenderFragment<ChangeLogDto>)(row => cardBuilder =>
          {
            cardBuilder.OpenComponent<ChangeLogCard>(144);
            cardBuilder.AddAttribute(145, "ListDataDto", ListData);
            cardBuilder.AddAttribute(146, "UseProposalData", UseProposalData);
            cardBuilder.AddAttribute(147, "UsePreContractData", UsePreContractData);
            cardBuilder.AddAttribute(148, "UserInfo", userInfo);
            cardBuilder.AddAttribute(149, "ProposalListDto", Dto.ProposalListDto);
            // Cost changes inside a card are passed up through ChangeLogCalculationsUpdateFired so
            // the parent can reload project stats.
            cardBuilder.AddAttribute(150, "ChangeLogCalculationUpdate", EventCallback.Factory.Create(this, ChangeLogCalculationsUpdateFired));
            cardBuilder.AddAttribute(151, "PossibleAddRow", EventCallback.Factory.Create(this, TriggerNewCardCheck));
            cardBuilder.AddAttribute(152, "Dto", row);
            // A card gets its original only when it has a saved id that exists in DtoOriginal; for
            // example, the blank card with id 0, or an id of 42 that is missing from the
            // dictionary, both get null.
            cardBuilder.AddAttribute(153, "DtoOriginal", DtoOriginal != null && row.ChangeLogId > 0 && DtoOriginal.ContainsKey(row.ChangeLogId) ? DtoOriginal[row.ChangeLogId] : null);
            cardBuilder.CloseComponent();
          }));
          tableBuilder.CloseComponent();
          tableBuilder.CloseElement();
        }));
        // Captures the Root component so sorting totals, adding cards and refreshing can reach it.
        builder.AddComponentReferenceCapture(154, value => smartishTable = (Root<ChangeLogDto>)value);
        builder.CloseComponent();
      }
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Forwards to the parent only when a handler is bound, so cards can raise the event even if
    /// nobody listens.
    /// </summary>
    private async Task ChangeLogCalculationsUpdateFired()
    {
      if (ChangeLogCalculationUpdate.HasDelegate)
      {
        await ChangeLogCalculationUpdate.InvokeAsync();
      }
    }

    /// <summary>
    /// Only flips the flag; the re-render then swaps the d-none class and the button label.
    /// </summary>
    private void ShowHideFilterSelections()
    {
      ShowFilterSelections = !ShowFilterSelections;
    }

    /// <summary>
    /// Adds through the table rather than straight to Dto.ChangeLogs, and does nothing if the table
    /// has not been captured yet.
    /// </summary>
    private void AddNewCard()
    {
      smartishTable?.Add(CreateChangeLogDto(), push: true);
    }

    /// <summary>
    /// Create a Dto for the empty changelog card
    /// </summary>
    private ChangeLogDto CreateChangeLogDto()
    {
      // Each lookup cost code becomes a line on the new card: Value becomes CostCodeLookupId, Text
      // becomes Name, and SortOrder is kept. ChangeLogNumber stays "tbd" until the log is saved.
      ChangeLogDto changeLogDto = new()
      {
        ChangeLogCostCodes = ListData.CostCodes.Select(s => new ChangeLogCostCodeDto()
        {
          CostCodeLookupId = s.Value,
          Name = s.Text,
          SortOrder = s.SortOrder,
        }).ToList(),
        ChangeLogNumber = "tbd",
        ProjectId = projectId,
      };

      // When proposals exist, every one of them is preselected; for example, three proposals give
      // SelectedProposals all three ids and switch UseProposalData on for that card.
      if (Dto.ProposalListDto != null && Dto.ProposalListDto.ProposalDtos.Count > 0)
      {
        changeLogDto.SelectedProposals = Dto.ProposalListDto.ProposalDtos.Select(x => x.ProposalId).ToList();
        changeLogDto.UseProposalData = true;
      }

      return changeLogDto;
    }

    /// <summary>
    /// If the ChangeLog Card is blank, it's a possible row add
    /// this is fired when the base card is updated
    /// </summary>
    private void TriggerNewCardCheck()
    {
      // A new card is added only when no blank line is left, so editing the blank card adds
      // exactly one more, and a card that is still blank adds none.
      if (!Dto.ChangeLogs.Any(x => x.IsBlankLine))
      {
        AddNewCard();
      }
    }

    /// <summary>
    /// Clears every filter that is rendered, rebuilds the summary so it reads "No Filters Selected"
    /// again, and only then refreshes the table so the display list reflects the cleared filters.
    /// The text filters are read through their captured references, so this relies on the filter
    /// panel having rendered.
    /// </summary>
    public void ResetFilters()
    {
      ProjectTypeFilters?.Selected?.Clear();
      proposedChangeOrderNumberFilter!.Context.FilterValue = string.Empty;
      changeLogNumberFilter!.Context.FilterValue = string.Empty;
      descriptionFilter!.Context.FilterValue = string.Empty;
      if (UseProposalData)
      {
        CustomerFilters?.Selected?.Clear();
      }
      StatusFilters?.Selected?.Clear();
      if(!UsePreContractData)
      {
        // Null here and empty elsewhere both count as no filter, since PopulateFilterText uses
        // IsNullOrWhiteSpace.
        changeOrderFilter!.Context.FilterValue = null;
      }
      TagsFilter?.Selected?.Clear();
      PopulateFilterText();
      smartishTable!.Refresh(false);
    }

    /// <summary>
    /// Updates the filterText string to show the current status
    /// of any existing filters
    /// </summary>
    private void PopulateFilterText()
    {
      // Each active filter adds one "Label = values" entry, in a fixed order that follows the
      // panel layout.
      List<string> selectedStrings = new();

      // Selected holds WorkTypeLookupId values, which are turned back into project type names for
      // display.
      if (ProjectTypeFilters.Selected != null && ProjectTypeFilters.Selected.Count > 0)
      {
        IEnumerable<WorkTypeLookupDto> selectedProjectTypes = ListData.ProjectTypes.Where(x => ProjectTypeFilters.Selected.Contains(x.WorkTypeLookupId));
        selectedStrings.Add($"Project Type(s) = {string.Join(", ", selectedProjectTypes.Select(x => x.Name))}");
      }

      if (!string.IsNullOrWhiteSpace(proposedChangeOrderNumberFilter.Context.FilterValue))
      {
        selectedStrings.Add($"PCO # = {proposedChangeOrderNumberFilter.Context.FilterValue}");
      }

      if (!string.IsNullOrWhiteSpace(changeLogNumberFilter.Context.FilterValue))
      {
        selectedStrings.Add($"Change # = {changeLogNumberFilter.Context.FilterValue}");
      }

      if (!string.IsNullOrWhiteSpace(descriptionFilter.Context.FilterValue))
      {
        selectedStrings.Add($"Description = {descriptionFilter.Context.FilterValue}");
      }

      if (UseProposalData && CustomerFilters.Selected != null && CustomerFilters.Selected.Count > 0)
      {
        // Selected holds proposal ids, which are shown as the customer names of those proposals.
        IEnumerable<ProposalDto> selectedCustomers = Dto.ProposalListDto.ProposalDtos.Where(x => CustomerFilters.Selected.Contains(x.ProposalId));
        selectedStrings.Add($"Customer = {string.Join(", ", selectedCustomers.Select(s => s.CustomerName))}");
      }

      if (StatusFilters.Selected != null && StatusFilters.Selected.Count > 0)
      {
        // The selected entries carry their lookup id in Value; for example, selections with values
        // 2 and 5 show the names of the lookups whose ChangeLogStatusTypeLookupId is 2 or 5.
        int[] selectedIds = StatusFilters.Selected.Select(s => s.Value).ToArray();
        IEnumerable<ChangeLogStatusTypeLookupDto> selectedStatuses = ListData.ChangeLogStatusTypeLookups.Where(x => selectedIds.Contains(x.ChangeLogStatusTypeLookupId));
        selectedStrings.Add($"Status = {string.Join(", ", selectedStatuses.Select(s => s.Name))}");
      }

      // Checking UsePreContractData first keeps the change order filter from being read when it
      // was never rendered.
      if (!UsePreContractData && !string.IsNullOrWhiteSpace(changeOrderFilter.Context.FilterValue))
      {
        selectedStrings.Add($"Change Order = {changeOrderFilter.Context.FilterValue}");
      }

      if (TagsFilter.Selected != null && TagsFilter.Selected.Count > 0)
      {
        // Tag selections already carry their names, so no lookup is needed.
        selectedStrings.Add($"Tags = {string.Join(", ", TagsFilter.Selected.Select(s => s.Name))}");
      }

      // For example, a PCO filter of "12" and a Change filter of "3" produce "PCO # = 12, Change #
      // = 3".
      FilterText = selectedStrings.Count == 0 ? NoFilterSetText : string.Join(", ", selectedStrings);
    }

    /// <summary>
    /// Each sort builds a new list and assigns it to Dto.ChangeLogs, so a reference to the old list
    /// keeps the old order. Does nothing while Dto is null.
    /// </summary>
    private void SortChangeLogs()
    {
      if (Dto == null)
      {
        return;
      }

      switch (SelectedSortBy)
      {
        // Ascending puts logs with an empty PCO number after those with one (key 1 after key 0),
        // then orders by PCO and then change log number. Descending reverses all three keys, so
        // empty PCO numbers come first.
        case SortByEnum.ProposedChangeOrderNumber:
          Dto.ChangeLogs = SortAsc
              ? Dto.ChangeLogs.OrderBy(x => string.IsNullOrEmpty(x.ProposedChangeOrderNumber) ? 1 : 0).ThenBy(x => x.ProposedChangeOrderNumber).ThenBy(x => x.ChangeLogNumber).ToList()
              : Dto.ChangeLogs.OrderByDescending(x => string.IsNullOrEmpty(x.ProposedChangeOrderNumber) ? 1 : 0).ThenByDescending(x => x.ProposedChangeOrderNumber).ThenByDescending(x => x.ChangeLogNumber).ToList();
          break;

        // ChangeLogNumber is a string, so the order is textual: "10" sorts before "9".
        case SortByEnum.ChangeLogNumber:
          Dto.ChangeLogs = SortAsc
              ? Dto.ChangeLogs.OrderBy(x => x.ChangeLogNumber).ToList()
              : Dto.ChangeLogs.OrderByDescending(x => x.ChangeLogNumber).ToList();
          break;

        case SortByEnum.EstimatedCost:
          Dto.ChangeLogs = SortAsc
              ? Dto.ChangeLogs.OrderBy(x => x.EstimatedCost).ToList()
              : Dto.ChangeLogs.OrderByDescending(x => x.EstimatedCost).ToList();
          break;

        case SortByEnum.EstimatedLaborCost:
          Dto.ChangeLogs = SortAsc
              ? Dto.ChangeLogs.OrderBy(x => x.EstimatedLaborCost).ToList()
              : Dto.ChangeLogs.OrderByDescending(x => x.EstimatedLaborCost).ToList();
          break;

        case SortByEnum.EstimatedLaborHours:
          Dto.ChangeLogs = SortAsc
              ? Dto.ChangeLogs.OrderBy(x => x.EstimatedLaborHours).ToList()
              : Dto.ChangeLogs.OrderByDescending(x => x.EstimatedLaborHours).ToList();
          break;

        case SortByEnum.SubmittedPrice:
          Dto.ChangeLogs = SortAsc
              ? Dto.ChangeLogs.OrderBy(x => x.SubmittedPrice).ToList()
              : Dto.ChangeLogs.OrderByDescending(x => x.SubmittedPrice).ToList();
          break;

        // Orders by the lookup id, not by the project type's name.
        case SortByEnum.ProjectType:
          Dto.ChangeLogs = SortAsc
              ? Dto.ChangeLogs.OrderBy(x => x.WorkTypeLookupId).ToList()
              : Dto.ChangeLogs.OrderByDescending(x => x.WorkTypeLookupId).ToList();
          break;

        case SortByEnum.Description:
          Dto.ChangeLogs = SortAsc
              ? Dto.ChangeLogs.OrderBy(x => x.Description).ToList()
              : Dto.ChangeLogs.OrderByDescending(x => x.Description).ToList();
          break;

        // Orders by the status's display text, not by its numeric value.
        case SortByEnum.Status:
          Dto.ChangeLogs = SortAsc
              ? Dto.ChangeLogs.OrderBy(x => x.CurrentStatus.GetDisplayName()).ToList()
              : Dto.ChangeLogs.OrderByDescending(x => x.CurrentStatus.GetDisplayName()).ToList();
          break;
      }
    }

    /// <summary>
    /// Re-sorts right away using the current SelectedSortBy.
    /// </summary>
    private void ToggleSortOrder()
    {
      SortAsc = !SortAsc;

      SortChangeLogs();
    }

    /// <summary>
    /// Generate a list of allowed status for the page
    /// </summary>
    private List<ChangeLogStatusTypeLookupDto> GetLookupStatuses()
    {
      // Picks the allowed status set for the phase, then keeps only the lookups whose type is in
      // that set; the result is an empty list when ListData or its status lookups are null.
      List<ChangeLogStatusTypeLookupDto> viewableStatuses = new();

      ChangeLogStatusTypeEnum[] statuses = UsePreContractData ? Statuses.PreContractChangeLogStatuses : Statuses.PostContractChangeLogStatuses;

      if (ListData?.ChangeLogStatusTypeLookups != null)
      {
        viewableStatuses = ListData.ChangeLogStatusTypeLookups.Where(x => statuses.Contains(x.ChangeLogStatusTypeId)).ToList();
      }

      return viewableStatuses;
    }

    /// <summary>
    /// Copy the ids of the submitted dtos for new type Id lookups from the DB
    /// </summary>
    public void UpdateListDataDtoWithIds(List<ChangeOrderDto> chagneOrders, List<ProjectTagDto> projectTags)
    {
      // Entries still at id 0 were created on the client. Change orders are matched on
      // ExternalChangeOrderNumber and tags on Name, the first match supplies the database id, and
      // an entry with no match keeps 0.
      if (ListData == null)
      {
        return;
      }

      // A null list is replaced with an empty one so the loop below always has something to
      // enumerate.
      ListData.ChangeOrders ??= new();

      foreach (var item in ListData.ChangeOrders.Where(w => w.ChangeOrderId == 0))
      {
        ChangeOrderDto changeOrder = chagneOrders.Where(w => w.ExternalChangeOrderNumber == item.ExternalChangeOrderNumber).FirstOrDefault();

        if (changeOrder != null)
        {
          item.ChangeOrderId = changeOrder.ChangeOrderId;
        }
      }

      // Same null handling as for change orders, so the tag loop can run.
      ListData.Tags ??= new();

      foreach (var item in ListData.Tags.Where(w => w.TagId == 0))
      {
        ProjectTagDto tag = projectTags.Where(w => w.Name == item.Name).FirstOrDefault();

        if (tag != null)
        {
          item.TagId = tag.TagId;
        }
      }
    }
    #endregion Private Methods
  }
}
