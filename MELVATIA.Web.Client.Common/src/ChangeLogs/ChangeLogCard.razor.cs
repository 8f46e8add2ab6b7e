/*
 * Renders one editable change-log entry as a card and keeps its price fields consistent. Edits
 * pass through wrapper properties that write into Dto and restart a 500 ms one-shot timer. When
 * the timer fires, UpdateCalculations derives price and markup from the price field edited last,
 * notifies the parent through ChangeLogCalculationUpdate and re-renders if needed. Initialization
 * narrows the status choices to pre- or post-contract statuses, and the chosen status decides
 * which inputs are required. The layout is built by hand, with typeaheads that search and extend
 * ListDataDto lists and modal dialogs for removal, notes and history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Timers;
using Blazored.Modal;
using Blazored.Modal.Services;
using Blazored.Typeahead;
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Infrastructure.Dtos.ChangeOrders;
using MELVATIA.Infrastructure.Dtos.Gateway;
using MELVATIA.Infrastructure.Dtos.PnB.Proposals;
using MELVATIA.Infrastructure.Dtos.Projects;
using MELVATIA.Web.Client.Common.FormControls;
using MELVATIA.Web.Client.Common.Helpers;
using MELVATIA.Web.Client.Common.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using PropertyReflections = MELVATIA.Web.Common.PropertyReflections;

namespace MELVATIA.Web.Client.Common.ChangeLogs;

/// <summary>
/// Implements IDisposable so Blazor disposes the recalculation timer when the card leaves the
/// render tree. DtoOriginal is only read, never written.
/// </summary>
public class ChangeLogCard : ComponentBase, IDisposable
{
    /// <summary>
    /// Debounce timer created in OnInitialized with AutoReset off, so it fires once, 500 ms after
    /// the last ResetCalcTimer call. System.Timers raises its Elapsed event on a thread-pool
    /// thread, not inside a Blazor event handler.
    /// </summary>
    private System.Timers.Timer calcTimer;

    /// <summary>
    /// Its company settings choose the calculation mode, which is read both in the timer handler
    /// and while rendering.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public MELVATIA.Common.UserIdentity.UserClaimModel UserInfo { get; set; }

    /// <summary>
    /// Supplies the lookup lists, change orders and tags that the card offers. OnInitialized also
    /// narrows its status selection list in place.
    /// </summary>
    [Parameter] public ChangeLogListDataDto ListDataDto { get; set; }

    /// <summary>
    /// Source for the proposal typeahead's search and for turning selected proposal ids back into
    /// customer names.
    /// </summary>
    [Parameter] public ProposalListDto ProposalListDto { get; set; }

    /// <summary>
    /// The entry being edited. The card writes to this object directly, so the parent sees every
    /// edit on its own instance.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public ChangeLogDto Dto { get; set; }

    /// <summary>
    /// Read only to give the labor, cost, markup dollars and price inputs an original value. The
    /// null-conditional reads allow it to be absent.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public ChangeLogDto DtoOriginal { get; set; }

    /// <summary>
    /// Disables only the three typeaheads; the other inputs in this component are not tied to it.
    /// </summary>
    [Parameter] public bool IsReadonly { get; set; }

    /// <summary>
    /// Invoked when the description box loses focus; the card passes no data with it.
    /// </summary>
    [Parameter] public EventCallback PossibleAddRow { get; set; }

    /// <summary>
    /// Raised after every timer-driven recalculation, whether or not any value changed.
    /// </summary>
    [Parameter] public EventCallback ChangeLogCalculationUpdate { get; set; }

    /// <summary>
    /// Copied into Dto in OnInitialized. The render then reads the Dto copy to decide whether to
    /// show the proposal typeahead.
    /// </summary>
    [Parameter] public bool UseProposalData { get; set; }

    /// <summary>
    /// Copied into Dto, and also picks the pre- or post-contract status set. When true, the change
    /// order typeahead is hidden.
    /// </summary>
    [Parameter] public bool UsePreContractData { get; set; }

    /// <summary>
    /// Shows the remove confirmation, the notes dialog and the history dialog.
    /// </summary>
    [Inject] private IModalService modalService { get; set; }

    /// <summary>
    /// Toggled by the Show More/Less button. When true, the card also renders the details section.
    /// </summary>
    private bool ShowChangeLogDetails { get; set; }

    /// <summary>
    /// Runs once per card instance, so the timer and the status filtering are set up before the
    /// first render. Later parameter changes do not copy the proposal and pre-contract flags into
    /// Dto again.
    /// </summary>
    protected override void OnInitialized()
    {
        // Gives a 500 ms idle window. For edits at 0, 300 and 600 ms, the calculations run once,
        // at about 1100 ms.
        calcTimer = new System.Timers.Timer(500);
        calcTimer.Elapsed += UpdateCalculations;
        // One-shot, so a single burst of edits produces a single recalculation rather than one
        // every 500 ms.
        calcTimer.AutoReset = false;

        Dto.UseProposalData = UseProposalData;
        Dto.UsePreContractData = UsePreContractData;

        // Status type ids allowed for this card's contract stage.
        var statuses = UsePreContractData
            ? MELVATIA.Common.Constants.Statuses.PreContractChangeLogStatuses
            : MELVATIA.Common.Constants.Statuses.PostContractChangeLogStatuses;

        if (ListDataDto?.ChangeLogStatusTypeLookups != null)
        {
            // Maps the allowed status types to their lookup ids, because the selection list is
            // keyed by lookup id (its Value) rather than by type.
            var optionIds = ListDataDto.ChangeLogStatusTypeLookups
                .Where(x => statuses.Contains(x.ChangeLogStatusTypeId))
                .Select(x => x.ChangeLogStatusTypeLookupId)
                .ToArray();

            // Replaces the list on the ListDataDto object itself rather than a local copy.
            // Filtering again with the same status set leaves it unchanged. The status dropdown
            // reads this list.
            ListDataDto.ChangeLogStatusTypeLookupsForSelection = ListDataDto.ChangeLogStatusTypeLookupsForSelection
                .Where(x => optionIds.Contains(x.Value))
                .ToList();
        }
    }

    /// <summary>
    /// Wrapper used by the work type dropdown. A real change writes through to Dto and restarts the
    /// timer; setting the same value again does nothing, so re-renders don't trigger a
    /// recalculation.
    /// </summary>
    private int WorkTypeLookupId
    {
        get => Dto.WorkTypeLookupId;
        set
        {
            if (Dto.WorkTypeLookupId != value)
            {
                Dto.WorkTypeLookupId = value;
                ResetCalcTimer();
            }
        }
    }

    /// <summary>
    /// Compared by reference. A new list with the same ids still counts as a change and restarts
    /// the timer, while edits made inside the same list instance do not.
    /// </summary>
    private IList<int> SelectedProposals
    {
        get => Dto.SelectedProposals;
        set
        {
            if (!ReferenceEquals(Dto.SelectedProposals, value))
            {
                Dto.SelectedProposals = value;
                ResetCalcTimer();
            }
        }
    }

    /// <summary>
    /// Bound to the status dropdown. A change also updates the status type and restarts the timer.
    /// </summary>
    private int CurrentStatusLookupId
    {
        get => Dto.CurrentStatusLookupId;
        set
        {
            if (Dto.CurrentStatusLookupId != value)
            {
                Dto.CurrentStatusLookupId = value;

                // Keeps the status type (Dto.CurrentStatus) in step with the chosen lookup id.
                // Which fields are required is decided from Dto.CurrentStatus, so the two must
                // match. The "Select..." option (0) matches no lookup and gives the default type.
                if (ListDataDto?.ChangeLogStatusTypeLookups != null)
                {
                    // SingleOrDefault expects lookup ids to be unique and throws if two lookups
                    // share one. When ListDataDto or its lookups are null, CurrentStatus keeps its
                    // previous value.
                    Dto.CurrentStatus = ListDataDto.ChangeLogStatusTypeLookups.SingleOrDefault(x => x.ChangeLogStatusTypeLookupId == value)?.ChangeLogStatusTypeId ?? default;
                }

                ResetCalcTimer();
            }
        }
    }

    /// <summary>
    /// Labor hours and labor cost restart the timer without changing LastUpdatedCalc, so the next
    /// recalculation is driven by whichever price field was edited last.
    /// </summary>
    private decimal? EstimatedLaborHours
    {
        get => Dto.EstimatedLaborHours;
        set
        {
            if (Dto.EstimatedLaborHours != value)
            {
                Dto.EstimatedLaborHours = value;
                ResetCalcTimer();
            }
        }
    }

    /// <summary>
    /// Also feeds BreakdownTotal, which adds this value to the cost-code amounts.
    /// </summary>
    private decimal? EstimatedLaborCost
    {
        get => Dto.EstimatedLaborCost;
        set
        {
            if (Dto.EstimatedLaborCost != value)
            {
                Dto.EstimatedLaborCost = value;
                ResetCalcTimer();
            }
        }
    }

    /// <summary>
    /// Marks estimated cost as the driver for the next recalculation. It is also reached indirectly
    /// when BreakdownTotal or SetEstimatedCost pushes the breakdown sum here.
    /// </summary>
    private decimal? EstimatedCost
    {
        get => Dto.EstimatedCost;
        set
        {
            if (Dto.EstimatedCost != value)
            {
                Dto.EstimatedCost = value;
                LastUpdatedCalc = CalcValuesEnum.EstimatedCost;
                ResetCalcTimer();
            }
        }
    }

    /// <summary>
    /// Marks markup dollars as the driver. In SubmittedPrice mode, the timer then recomputes the
    /// price as cost plus dollars, and the percent from that price.
    /// </summary>
    private decimal? MarkupDollars
    {
        get => Dto.MarkupDollars;
        set
        {
            if (Dto.MarkupDollars != value)
            {
                Dto.MarkupDollars = value;
                LastUpdatedCalc = CalcValuesEnum.MarkupDollar;
                ResetCalcTimer();
            }
        }
    }

    /// <summary>
    /// Marks markup percent as the driver. The price is then recomputed as cost times (1 + percent
    /// / 100), and the dollars from the result.
    /// </summary>
    private decimal? MarkupPercent
    {
        get => Dto.MarkupPercent;
        set
        {
            if (Dto.MarkupPercent != value)
            {
                Dto.MarkupPercent = value;
                LastUpdatedCalc = CalcValuesEnum.MarkupPercent;
                ResetCalcTimer();
            }
        }
    }

    /// <summary>
    /// Marks the submitted price as the driver, so both markups are derived from it and the cost is
    /// left alone.
    /// </summary>
    private decimal? SubmittedPrice
    {
        get => Dto.SubmittedPrice;
        set
        {
            if (Dto.SubmittedPrice != value)
            {
                Dto.SubmittedPrice = value;
                LastUpdatedCalc = CalcValuesEnum.SubmittedPrice;
                ResetCalcTimer();
            }
        }
    }

    /// <summary>
    /// Switching between percent and dollar markup recalculates both markups at once from the
    /// current price and cost, without the timer, so the newly shown figure matches the price.
    /// Example: cost 1000 and price 1150 give 15 percent and 150 dollars.
    /// </summary>
    private bool ShowMarkupByPercent
    {
        get => Dto.ShowMarkupByPercent;
        set
        {
            if (Dto.ShowMarkupByPercent != value)
            {
                Dto.ShowMarkupByPercent = value;
                CalculateMarkupPercent();
                CalculateMarkupDollars();
            }
        }
    }

    /// <summary>
    /// Has no change check: every set writes the flag. Turning it on immediately copies the
    /// breakdown total into EstimatedCost; turning it off leaves EstimatedCost at the last copied
    /// value.
    /// </summary>
    private bool UseEstimatedCostBreakdown
    {
        get => Dto.UseEstimatedCostBreakdown;
        set
        {
            Dto.UseEstimatedCostBreakdown = value;

            if (Dto.UseEstimatedCostBreakdown)
            {
                SetEstimatedCost();
            }
        }
    }

    /// <summary>
    /// Last computed breakdown sum, kept so that BreakdownTotal only pushes into EstimatedCost when
    /// the sum actually changes.
    /// </summary>
    private decimal? breakdownTotal;

    /// <summary>
    /// Labor cost plus every cost-code amount that has a value. It is null only when labor cost is
    /// null and no cost code has an amount. Example: labor 200 with cost codes 300, null and 50
    /// gives 550. Reading it has a side effect: when the sum differs from the cached one and
    /// breakdown is on, it sets EstimatedCost, which restarts the timer. Because the render reads
    /// it, cost-code edits reach EstimatedCost on the next render.
    /// </summary>
    private decimal? BreakdownTotal
    {
        get
        {
            decimal? totalCost = EstimatedLaborCost;

            if (Dto.ChangeLogCostCodes != null)
            {
                var filtered = Dto.ChangeLogCostCodes.Where(w => w.EstimatedCost.HasValue);
                if (filtered.Any())
                {
                    // A null labor cost counts as 0 once any cost code has an amount. Example:
                    // labor null with a single code of 300 gives 300.
                    totalCost = (totalCost ?? 0) + filtered.Sum(s => s.EstimatedCost.Value);
                }
            }

            if (breakdownTotal != totalCost)
            {
                breakdownTotal = totalCost;
                if (Dto.UseEstimatedCostBreakdown)
                {
                    EstimatedCost = breakdownTotal;
                }
            }

            return breakdownTotal;
        }
    }

    /// <summary>
    /// Stop then Start restarts the countdown from the full 500 ms, which makes the timer a
    /// debounce rather than a fixed interval.
    /// </summary>
    private void ResetCalcTimer()
    {
        calcTimer.Stop();
        calcTimer.Start();
    }
    
    /// <summary>
    /// Called by Blazor when the card leaves the render tree. The null-conditional covers disposal
    /// before OnInitialized ran.
    /// </summary>
    void IDisposable.Dispose()
    {
        calcTimer?.Dispose();
    }

    /// <summary>
    /// Asks for confirmation in a modal; if the user cancels, nothing changes. The button that
    /// calls this is shown only for unsaved cards.
    /// </summary>
    private async Task RemoveCard()
    {
        var parameters = new ModalParameters();
        parameters.Add("MainText", "Are you sure you want to remove this change?  This can NOT be undone.");
        // UseCustomLayout lets ConfirmDialog draw its own frame. The awaited Result completes when
        // the dialog closes.
        var result = await modalService.Show<ConfirmDialog>("Remove Change Log", parameters, new ModalOptions {UseCustomLayout = true}).Result;
        if (result.Cancelled)
        {
            return;
        }

        // The card keeps its Dto. Hiding happens only through the Removed check in
        // BuildRenderTree, and the parent still holds the object, now marked.
        Dto.Removed = true;
    }

    /// <summary>
    /// Only called from the UseEstimatedCostBreakdown setter. The flag is checked again, so a call
    /// with the breakdown off leaves the cost unchanged.
    /// </summary>
    private void SetEstimatedCost()
    {
        if (Dto.UseEstimatedCostBreakdown)
        {
            EstimatedCost = BreakdownTotal;
        }
    }

    #region Calcs

    /// <summary>
    /// Records which of the four price fields the user edited last. It starts as EstimatedCost, so
    /// a recalculation triggered only by labor, work type, status or proposal changes treats the
    /// cost as the driver.
    /// </summary>
    private CalcValuesEnum LastUpdatedCalc = CalcValuesEnum.EstimatedCost;

    /// <summary>
    /// Backing values for LastUpdatedCalc; only the member identity is used, not the numbers.
    /// </summary>
    private enum CalcValuesEnum : byte
    {
        EstimatedCost = 1,
        MarkupPercent = 2,
        MarkupDollar = 3,
        SubmittedPrice = 4
    }

    /// <summary>
    /// Timer handler. In SubmittedPrice mode, the edited field keeps its value and the other
    /// figures follow from it and the estimated cost. In any other mode, the price is entered
    /// directly and only the two markups are derived. The helpers write to Dto directly, bypassing
    /// the wrapper setters, so a recalculation never changes LastUpdatedCalc or restarts the timer
    /// itself.
    /// </summary>
    private async void UpdateCalculations(object source, ElapsedEventArgs e)
    {
        bool updateState = false;

        if (UserInfo.CompanySettingsData.ChangeLogCalculationType == ChangeLogCalculationTypeEnum.SubmittedPrice)
        {
            switch (LastUpdatedCalc)
            {
                // Cost edited: the price follows from the cost and the markup type on show, then
                // the other markup is derived from that price. Example in percent mode: cost 1000
                // and 15 percent give price 1150 and markup dollars 150.
                case CalcValuesEnum.EstimatedCost:
                    if (CalculateSubmittedPrice()) { updateState = true; }

                    if (Dto.ShowMarkupByPercent)
                    {
                        if (CalculateMarkupDollars()) { updateState = true; }
                    }
                    else
                    {
                        if (CalculateMarkupPercent()) { updateState = true; }
                    }

                    break;

                // Dollars edited: cost 1000 plus 150 gives price 1150, and then 15 percent.
                case CalcValuesEnum.MarkupDollar:
                    if (CalculateSubmittedPrice()) { updateState = true; }

                    if (CalculateMarkupPercent()) { updateState = true; }

                    break;

                // Percent edited: cost 1000 at 20 percent gives price 1200, and then 200 dollars.
                case CalcValuesEnum.MarkupPercent:
                    if (CalculateSubmittedPrice()) { updateState = true; }

                    if (CalculateMarkupDollars()) { updateState = true; }

                    break;

                // Price edited: with cost 1000 and price 1100, dollars become 100 and percent 10.
                // The price itself is not recalculated.
                case CalcValuesEnum.SubmittedPrice:
                    if (CalculateMarkupDollars()) { updateState = true; }

                    if (CalculateMarkupPercent()) { updateState = true; }

                    break;
            }
        }
        else
        {
            // Outside SubmittedPrice mode, the markups are read-only results. Price 1150 over cost
            // 1000 shows 150 dollars and 15 percent.
            if (CalculateMarkupDollars()) { updateState = true; }

            if (CalculateMarkupPercent()) { updateState = true; }
        }

        // The parent is told after every run, even when nothing changed here.
        await ChangeLogCalculationUpdate.InvokeAsync();

        // Re-renders only if some derived field could have been written.
        if (updateState)
        {
            StateHasChanged();
        }
    }

    /// <summary>
    /// Price is cost plus markup: percent is used when percent mode is on and a percent exists,
    /// otherwise dollars if present. Returns true whenever cost has a value, even if neither markup
    /// exists and the price stays as it was. Without a cost, it returns false and writes nothing.
    /// </summary>
    private bool CalculateSubmittedPrice()
    {
        if (EstimatedCost.HasValue)
        {
            if (Dto.ShowMarkupByPercent && MarkupPercent.HasValue)
            {
                // Percent is stored as a whole number (15 means 15 percent), hence the 0.01
                // factor.
                Dto.SubmittedPrice = EstimatedCost + (EstimatedCost * MarkupPercent * 0.01m);
            }
            else if (MarkupDollars.HasValue)
            {
                Dto.SubmittedPrice = EstimatedCost + MarkupDollars;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Percent is (price - cost) / cost * 100; for example, price 900 over cost 1000 gives -10.
    /// Skipped when cost is zero, since decimal division by zero throws, and when either value is
    /// missing, which leaves the old percent in place.
    /// </summary>
    private bool CalculateMarkupPercent()
    {
        int multiplier = 100;

        if (EstimatedCost.HasValue && EstimatedCost != 0 && SubmittedPrice.HasValue)
        {
            Dto.MarkupPercent = (SubmittedPrice - EstimatedCost) / EstimatedCost * multiplier;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Dollars are price minus cost, which can be negative. Skipped when either value is missing.
    /// </summary>
    private bool CalculateMarkupDollars()
    {
        if (EstimatedCost.HasValue && SubmittedPrice.HasValue)
        {
            Dto.MarkupDollars = SubmittedPrice - EstimatedCost;
            return true;
        }

        return false;
    }

    #endregion

    #region Typeaheads

    /// <summary>
    /// Case-insensitive match on customer name or proposal number, ordered by proposal number;
    /// empty text returns every proposal. It runs in memory over the DTO list, so the returned Task
    /// is already completed.
    /// </summary>
    private Task<IEnumerable<ProposalDto>> SearchProposals(string searchText)
    {
        var searchResults = ProposalListDto.ProposalDtos.AsQueryable();
        if (!string.IsNullOrEmpty(searchText))
        {
            searchResults = searchResults.Where(w => w.CustomerName.Contains(searchText, StringComparison.InvariantCultureIgnoreCase) || w.ProposalNumber.Contains(searchText, StringComparison.InvariantCultureIgnoreCase));
        }

        return Task.FromResult(searchResults
            .OrderBy(x => x.ProposalNumber)
            .AsEnumerable());
    }

    /// <summary>
    /// Same pattern for change orders, matched and ordered by external change order number.
    /// </summary>
    private Task<IEnumerable<ChangeOrderDto>> SearchChangeOrders(string searchText)
    {
        var searchResults = ListDataDto.ChangeOrders.AsQueryable();
        if (!string.IsNullOrEmpty(searchText))
        {
            searchResults = searchResults.Where(w => w.ExternalChangeOrderNumber.Contains(searchText, StringComparison.InvariantCultureIgnoreCase));
        }

        return Task.FromResult(searchResults
            .OrderBy(x => x.ExternalChangeOrderNumber)
            .AsEnumerable());
    }

    /// <summary>
    /// Called by the typeahead when a search finds nothing and the user adds the typed text. The
    /// new change order has id 0 and is appended to ListDataDto.ChangeOrders, so later searches
    /// over that list find it. The returned object becomes the selection.
    /// </summary>
    public Task<ChangeOrderDto> AddNewChangeOrder(string SearchText)
    {
        var newDto = new ChangeOrderDto()
        {
            ProjectId = Dto.ProjectId,
            ChangeOrderId = 0,
            ExternalChangeOrderNumber = SearchText
        };
        ListDataDto.ChangeOrders.Add(newDto);

        return Task.FromResult(newDto);
    }

    /// <summary>
    /// Unlike the other searches, blank or whitespace-only text returns every tag, and the text is
    /// trimmed before matching.
    /// </summary>
    private Task<IEnumerable<ProjectTagDto>> SearchTags(string searchText)
    {
        var searchResults = ListDataDto.Tags.AsQueryable();
        if (!string.IsNullOrWhiteSpace(searchText))
        {
            searchResults = searchResults.Where(w => w.Name.Contains(searchText.Trim(), StringComparison.InvariantCultureIgnoreCase));
        }

        return Task.FromResult(searchResults
            .OrderBy(x => x.Name)
            .AsEnumerable());
    }

    /// <summary>
    /// Creates a tag with id 0, linked to this card's project and change log. The name is trimmed,
    /// so " Urgent " is stored as "Urgent". The tag joins ListDataDto.Tags, so later searches see
    /// it.
    /// </summary>
    public Task<ProjectTagDto> AddNewTag(string searchText)
    {
        var newDto = new ProjectTagDto()
        {
            ProjectId = Dto.ProjectId,
            ChangeLogId = Dto.ChangeLogId,
            Name = searchText?.Trim(),
            TagId = 0
        };

        ListDataDto.Tags.Add(newDto);

        return Task.FromResult(newDto);
    }

    /// <summary>
    /// Makes the proposals typeahead keep only the proposal id in SelectedProposals rather than the
    /// whole DTO.
    /// </summary>
    public int ProposalsBindConverter(ProposalDto dto)
    {
        return dto.ProposalId;
    }



    #endregion

    #region Show Dialog

    /// <summary>
    /// Opens the notes dialog on the current note list and replaces Dto.Notes with the data the
    /// dialog returns. The cast expects that data to be a List&lt;ChangeLogNoteDto&gt;.
    /// </summary>
    private async Task ShowChangeLogNotesListDialog()
    {
        var parameters = new ModalParameters();
        parameters.Add("Dto", Dto.Notes);

        var result = await modalService.Show<ChangeLogNotesDialog>("All Change Log Notes", parameters, new ModalOptions {UseCustomLayout = true}).Result;

        Dto.Notes = (List<ChangeLogNoteDto>)result.Data;
    }

    /// <summary>
    /// Not awaited, since nothing from this dialog flows back into the card. The dialog receives
    /// the project and change log ids plus the lookup data.
    /// </summary>
    private void ShowChangeLogHistoryListDialog()
    {
        var parameters = new ModalParameters();
        parameters.Add("projectId", Dto.ProjectId);
        parameters.Add("changeLogId", Dto.ChangeLogId);
        parameters.Add("ListDataDto", ListDataDto);

        modalService.Show<ChangeLogHistoryDialog>("All Change Log History", parameters, new ModalOptions {UseCustomLayout = true});
    }


    /// <summary>
    /// Only flips the flag. The event callback re-renders the card, which adds or drops the details
    /// section.
    /// </summary>
    private async Task ShowChangeLogMoreDetails()
    {
        ShowChangeLogDetails = !ShowChangeLogDetails;
    }

    #endregion

    #region Layout

    /// <summary>
    /// Sequence numbers are literal and unique across the whole component, including the helper
    /// builders, which use ranges left free here (69-86, 93-113, 185-203, 356-377). Blazor's
    /// diffing relies on them staying stable. A removed card renders nothing at all.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!Dto.Removed)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "condensedCard");
            builder.OpenComponent<Card>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)BuildCardContent);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Builds three rows of inputs plus the optional details. isSubmittedPriceCalculation decides
    /// whether markup is editable (a radio plus a percent or dollar input) or shown read-only. It
    /// also sets the price column width so each row fills twelve grid columns: 2+2+2+2+2+2 in that
    /// mode, 2+2+2+3+3 otherwise.
    /// </summary>
    private void BuildCardContent(RenderTreeBuilder builder)
    {
        bool isSubmittedPriceCalculation = UserInfo.CompanySettingsData.ChangeLogCalculationType == ChangeLogCalculationTypeEnum.SubmittedPrice;

        // Saved change logs (id above zero) show their number.
        if (Dto.ChangeLogId > 0)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "ChangeOrderNumber");
            builder.AddContent(6, Dto.ChangeLogNumber);
            builder.CloseElement();
        }

        // Remove is offered only for unsaved cards that are not the blank entry line.
        if (Dto.ChangeLogId == 0 && !Dto.IsBlankLine)
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "RemoveChangeOrder");
            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "type", "button");
            builder.AddAttribute(11, "class", "btn btn-sm btn-danger");
            // Created with this card as the receiver, so the card re-renders after RemoveCard
            // completes and a confirmed removal hides it.
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveCard));
            builder.AddMarkupContent(13, "<i class=\"fa-fw fa-solid fa-remove\"></i>");
            builder.CloseElement();
            builder.CloseElement();
        }

        // First row: number, description, work type, proposals / change order and status
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "row gx-1");

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "col-sm-2");
        builder.OpenComponent<EditText>(18);
        builder.AddAttribute(19, "class", "form-control-sm");
        builder.AddAttribute(20, "LabelTitle", "Proposed Change Order Number");
        builder.AddAttribute(21, "ChangeTracking", false);
        builder.AddAttribute(22, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("ProposedChangeOrderNumber"));
        builder.AddAttribute(23, "ValidationFor", (Expression<Func<string>>)(() => Dto.ProposedChangeOrderNumber));
        builder.AddAttribute(24, "Value", Dto.ProposedChangeOrderNumber);
        // Writes Dto directly: the number plays no part in any calculation, so the timer is not
        // restarted.
        builder.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Dto.ProposedChangeOrderNumber = value));
        builder.AddAttribute(26, "ValueExpression", (Expression<Func<string>>)(() => Dto.ProposedChangeOrderNumber));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "col-sm-4");
        builder.OpenComponent<EditText>(30);
        builder.AddAttribute(31, "class", "form-control-sm");
        // Lets the parent react when the user leaves the description box.
        builder.AddAttribute(32, "Focusout", EventCallback.Factory.Create(this, PossibleAddRow));
        builder.AddAttribute(33, "ChangeTracking", false);
        builder.AddAttribute(34, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("Description"));
        builder.AddAttribute(35, "ValidationFor", (Expression<Func<string>>)(() => Dto.Description));
        builder.AddAttribute(36, "Value", Dto.Description);
        builder.AddAttribute(37, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Dto.Description = value));
        builder.AddAttribute(38, "ValueExpression", (Expression<Func<string>>)(() => Dto.Description));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "col-sm-2");
        builder.OpenComponent<EditSelect<int>>(42);
        builder.AddAttribute(43, "class", "form-control-sm");
        builder.AddAttribute(44, "ChangeTracking", false);
        builder.AddAttribute(45, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("WorkTypeLookupId"));
        builder.AddAttribute(46, "ValidationFor", (Expression<Func<int>>)(() => Dto.WorkTypeLookupId));
        // Bound through the wrapper property, so choosing a new work type restarts the
        // recalculation timer.
        builder.AddAttribute(47, "Value", WorkTypeLookupId);
        builder.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<int>(this, value => WorkTypeLookupId = value));
        builder.AddAttribute(49, "ValueExpression", (Expression<Func<int>>)(() => WorkTypeLookupId));
        builder.AddAttribute(50, "ChildContent", (RenderFragment)(options =>
        {
            // Value 0 is the unselected state.
            options.AddMarkupContent(51, "<option value=\"0\">Select...</option>");
            foreach (var projectType in ListDataDto.ProjectTypes)
            {
                options.OpenElement(52, "option");
                options.AddAttribute(53, "selected", Dto.WorkTypeLookupId == projectType.WorkTypeLookupId);
                options.AddAttribute(54, "value", projectType.WorkTypeLookupId);
                options.AddContent(55, projectType.Name);
                options.CloseElement();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(57, "div");
        builder.AddAttribute(58, "class", "col-sm-4");
        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "row gx-1");
        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "col-sm-8");

        // The proposal typeahead appears only for cards that use proposal data.
        if (Dto.UseProposalData)
        {
            builder.OpenComponent<EditGeneric<IList<int>>>(63);
            builder.AddAttribute(64, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("SelectedProposals"));
            // Required when the current status type is in IsRequired. CurrentStatus is kept in
            // step by the CurrentStatusLookupId setter.
            builder.AddAttribute(65, "IsRequired", ChangeLogStatusTypeEnumClass.IsRequired.Contains(Dto.CurrentStatus));
            builder.AddAttribute(66, "ChangeTracking", false);
            builder.AddAttribute(67, "ValidationFor", (Expression<Func<IList<int>>>)(() => Dto.SelectedProposals));
            builder.AddAttribute(68, "ChildContent", (RenderFragment)BuildProposalsTypeahead);
            builder.CloseComponent();
        }

        // Change orders can be picked only after contract.
        if (!Dto.UsePreContractData)
        {
            builder.OpenComponent<EditGeneric<ChangeOrderDto>>(87);
            builder.AddAttribute(88, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("SelectedChangeOrder"));
            builder.AddAttribute(89, "IsRequired", ChangeLogStatusTypeEnumClass.IsRequired.Contains(Dto.CurrentStatus));
            builder.AddAttribute(90, "ChangeTracking", false);
            builder.AddAttribute(91, "ValidationFor", (Expression<Func<ChangeOrderDto>>)(() => Dto.SelectedChangeOrder));
            builder.AddAttribute(92, "ChildContent", (RenderFragment)BuildChangeOrderTypeahead);
            builder.CloseComponent();
        }

        // Closes the col-sm-8 that holds the typeaheads; the status select sits beside it in the
        // same inner row.
        builder.CloseElement();

        builder.OpenElement(115, "div");
        builder.AddAttribute(116, "class", "col-sm-4");
        builder.OpenComponent<EditSelect<int>>(117);
        builder.AddAttribute(118, "class", "form-control-sm");
        builder.AddAttribute(119, "ChangeTracking", false);
        builder.AddAttribute(120, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("CurrentStatusLookupId"));
        builder.AddAttribute(121, "ValidationFor", (Expression<Func<int>>)(() => Dto.CurrentStatusLookupId));
        builder.AddAttribute(122, "Value", CurrentStatusLookupId);
        builder.AddAttribute(123, "ValueChanged", EventCallback.Factory.Create<int>(this, value => CurrentStatusLookupId = value));
        builder.AddAttribute(124, "ValueExpression", (Expression<Func<int>>)(() => CurrentStatusLookupId));
        builder.AddAttribute(125, "ChildContent", (RenderFragment)(options =>
        {
            options.AddMarkupContent(126, "<option value=\"0\">Select...</option>");
            // Options come from the list narrowed in OnInitialized.
            foreach (var status in ListDataDto.ChangeLogStatusTypeLookupsForSelection)
            {
                options.OpenElement(127, "option");
                options.AddAttribute(128, "selected", Dto.CurrentStatusLookupId == status.Value);
                options.AddAttribute(129, "value", status.Value);
                options.AddContent(130, status.Text);
                options.CloseElement();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // Closes the inner row, the col-sm-4 wrapper and the first row.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Second row: labor, cost, markup and submitted price
        builder.OpenElement(132, "div");
        builder.AddAttribute(133, "class", "row gx-1");

        builder.OpenElement(134, "div");
        builder.AddAttribute(135, "class", "col-sm-2");
        builder.OpenComponent<EditNumber<decimal?>>(136);
        builder.AddAttribute(137, "class", "form-control-sm");
        builder.AddAttribute(138, "IsRequired", ChangeLogStatusTypeEnumClass.IsRequired.Contains(Dto.CurrentStatus));
        builder.AddAttribute(139, "InputGroupClass", "input-group-sm");
        builder.AddAttribute(140, "AppendText", "Hrs");
        builder.AddAttribute(141, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("EstimatedLaborHours"));
        // OriginalValue lets the input compare against the value from DtoOriginal; it is null when
        // no original was supplied.
        builder.AddAttribute(142, "OriginalValue", DtoOriginal?.EstimatedLaborHours);
        builder.AddAttribute(143, "ValidationFor", (Expression<Func<decimal?>>)(() => Dto.EstimatedLaborHours));
        builder.AddAttribute(144, "Value", EstimatedLaborHours);
        builder.AddAttribute(145, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => EstimatedLaborHours = value));
        builder.AddAttribute(146, "ValueExpression", (Expression<Func<decimal?>>)(() => EstimatedLaborHours));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(148, "div");
        builder.AddAttribute(149, "class", "col-sm-2");
        builder.OpenComponent<EditCurrency<decimal?>>(150);
        builder.AddAttribute(151, "class", "form-control-sm");
        builder.AddAttribute(152, "IsRequired", ChangeLogStatusTypeEnumClass.IsRequired.Contains(Dto.CurrentStatus));
        builder.AddAttribute(153, "InputGroupClass", "input-group-sm");
        builder.AddAttribute(154, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("EstimatedLaborCost"));
        builder.AddAttribute(155, "OriginalValue", DtoOriginal?.EstimatedLaborCost);
        builder.AddAttribute(156, "ValidationFor", (Expression<Func<decimal?>>)(() => Dto.EstimatedLaborCost));
        builder.AddAttribute(157, "Value", EstimatedLaborCost);
        builder.AddAttribute(158, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => EstimatedLaborCost = value));
        builder.AddAttribute(159, "ValueExpression", (Expression<Func<decimal?>>)(() => EstimatedLaborCost));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(161, "div");
        builder.AddAttribute(162, "class", "col-sm-2");
        builder.OpenElement(163, "fieldset");
        // While the breakdown is in use, the cost is computed, so its input is disabled.
        builder.AddAttribute(164, "disabled", UseEstimatedCostBreakdown);
        builder.OpenComponent<EditCurrency<decimal?>>(165);
        builder.AddAttribute(166, "class", "form-control-sm");
        builder.AddAttribute(167, "IsRequired", ChangeLogStatusTypeEnumClass.IsRequired.Contains(Dto.CurrentStatus));
        builder.AddAttribute(168, "InputGroupClass", "input-group-sm");
        builder.AddAttribute(169, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("EstimatedCost"));
        builder.AddAttribute(170, "OriginalValue", DtoOriginal?.EstimatedCost);
        builder.AddAttribute(171, "ValidationFor", (Expression<Func<decimal?>>)(() => Dto.EstimatedCost));
        builder.AddAttribute(172, "Value", EstimatedCost);
        builder.AddAttribute(173, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => EstimatedCost = value));
        builder.AddAttribute(174, "ValueExpression", (Expression<Func<decimal?>>)(() => EstimatedCost));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        if (isSubmittedPriceCalculation)
        {
            builder.OpenElement(175, "div");
            builder.AddAttribute(176, "class", "col-sm-2");
            builder.OpenComponent<EditRadioGroup<bool>>(177);
            builder.AddAttribute(178, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("ShowMarkupByPercent"));
            builder.AddAttribute(179, "ChangeTracking", false);
            builder.AddAttribute(180, "ValidationFor", (Expression<Func<bool>>)(() => Dto.ShowMarkupByPercent));
            builder.AddAttribute(181, "Value", Dto.ShowMarkupByPercent);
            // Goes through the card's own setter, so both markup figures are recalculated.
            builder.AddAttribute(182, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ShowMarkupByPercent = value));
            builder.AddAttribute(183, "ValueExpression", (Expression<Func<bool>>)(() => Dto.ShowMarkupByPercent));
            builder.AddAttribute(184, "ChildContent", (RenderFragment)BuildMarkupTypeOptions);
            builder.CloseComponent();
            builder.CloseElement();

            if (Dto.ShowMarkupByPercent)
            {
                builder.OpenElement(204, "div");
                builder.AddAttribute(205, "class", "col-sm-2");
                builder.OpenComponent<EditPercent<decimal?>>(206);
                builder.AddAttribute(207, "class", "form-control-sm");
                // Limits the percent input to the range -10000 through 10000.
                builder.AddAttribute(208, "Min", -10000m);
                builder.AddAttribute(209, "Max", 10000m);
                builder.AddAttribute(210, "InputGroupClass", "input-group-sm");
                builder.AddAttribute(211, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("MarkupPercent"));
                builder.AddAttribute(212, "ValidationFor", (Expression<Func<decimal?>>)(() => Dto.MarkupPercent));
                builder.AddAttribute(213, "Value", MarkupPercent);
                builder.AddAttribute(214, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => MarkupPercent = value));
                builder.AddAttribute(215, "ValueExpression", (Expression<Func<decimal?>>)(() => MarkupPercent));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(216, "div");
                builder.AddAttribute(217, "class", "col-sm-2");
                builder.OpenComponent<EditCurrency<decimal?>>(218);
                builder.AddAttribute(219, "class", "form-control-sm");
                builder.AddAttribute(220, "InputGroupClass", "input-group-sm");
                builder.AddAttribute(221, "OriginalValue", DtoOriginal?.MarkupDollars);
                builder.AddAttribute(222, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("MarkupDollars"));
                builder.AddAttribute(223, "ValidationFor", (Expression<Func<decimal?>>)(() => Dto.MarkupDollars));
                builder.AddAttribute(224, "Value", MarkupDollars);
                builder.AddAttribute(225, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => MarkupDollars = value));
                builder.AddAttribute(226, "ValueExpression", (Expression<Func<decimal?>>)(() => MarkupDollars));
                builder.CloseComponent();
                builder.CloseElement();
            }
        }
        else
        {
            // Read-only markup display; "No Data" is shown when a value is missing.
            builder.OpenElement(227, "div");
            builder.AddAttribute(228, "class", "col-sm-3");
            builder.OpenElement(229, "div");
            builder.AddAttribute(230, "class", "mb-3");
            builder.OpenElement(231, "label");
            builder.AddContent(232, PropertyReflections.GetLabelName(PropertyReflections.GetChangeLogDtoProperties("MarkupDollars")));
            builder.CloseElement();
            builder.OpenElement(234, "div");
            builder.AddAttribute(235, "class", "form-control-plaintext text-end");
            builder.AddContent(236, MarkupDollars.HasValue ? MarkupDollars.ToCurrencyString() : "No Data");
            builder.AddContent(237, " (");
            builder.AddContent(238, MarkupPercent.HasValue ? MarkupPercent.ToValueString() + "%" : "No Data");
            builder.AddContent(239, ")");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(240, "div");
        builder.AddAttribute(241, "class", isSubmittedPriceCalculation ? "col-sm-2" : "col-sm-3");
        builder.OpenComponent<EditCurrency<decimal?>>(242);
        builder.AddAttribute(243, "class", "form-control-sm");
        builder.AddAttribute(244, "IsRequired", ChangeLogStatusTypeEnumClass.IsRequired.Contains(Dto.CurrentStatus));
        builder.AddAttribute(245, "OriginalValue", DtoOriginal?.SubmittedPrice);
        builder.AddAttribute(246, "InputGroupClass", "input-group-sm");
        builder.AddAttribute(247, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("SubmittedPrice"));
        builder.AddAttribute(248, "ValidationFor", (Expression<Func<decimal?>>)(() => Dto.SubmittedPrice));
        builder.AddAttribute(249, "Value", SubmittedPrice);
        // Goes through the wrapper, so typing a price makes it the driver of the next
        // recalculation.
        builder.AddAttribute(250, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => SubmittedPrice = value));
        builder.AddAttribute(251, "ValueExpression", (Expression<Func<decimal?>>)(() => SubmittedPrice));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        // Third row: details toggle and cost breakdown option
        builder.OpenElement(253, "div");
        builder.AddAttribute(254, "class", "row mb-1");

        builder.OpenElement(255, "div");
        builder.AddAttribute(256, "class", "col-sm-2 order-last order-sm-1");
        builder.OpenElement(257, "span");
        builder.AddAttribute(258, "class", "btn btn-expandcollapse btn-sm pe-auto opacity-100");
        builder.AddAttribute(259, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowChangeLogMoreDetails));
        builder.OpenElement(260, "i");
        // The arrow points right while collapsed and down while expanded.
        builder.AddAttribute(261, "class", "fa-solid fa-fw fa-angle-" + (!ShowChangeLogDetails ? "right" : "down"));
        builder.CloseElement();
        builder.AddContent(262, " Show ");
        builder.AddContent(263, ShowChangeLogDetails ? "Less" : "More");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(265, "div");
        builder.AddAttribute(266, "class", "col-sm-5 order-sm-2 pt-2 px-0");
        builder.OpenElement(267, "fieldset");
        // The breakdown option is disabled when there is nothing to add up. Reading BreakdownTotal
        // here may also copy a changed sum into EstimatedCost.
        builder.AddAttribute(268, "disabled", !BreakdownTotal.HasValue);
        builder.OpenComponent<EditCheckbox>(269);
        builder.AddAttribute(270, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("UseEstimatedCostBreakdown"));
        builder.AddAttribute(271, "ChangeTracking", false);
        var breakdownTotalValue = BreakdownTotal;
        // The label shows the sum as currency, or (N/A) when there is none.
        var breakdownText = (breakdownTotalValue.HasValue ? breakdownTotalValue.Value.ToCurrencyString() : null) ?? "(N/A)";
        builder.AddAttribute(272, "LabelTextOverride", PropertyReflections.GetLabelName(PropertyReflections.GetChangeLogDtoProperties("UseEstimatedCostBreakdown")) + ": " + breakdownText);
        builder.AddAttribute(273, "Value", UseEstimatedCostBreakdown);
        builder.AddAttribute(274, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => UseEstimatedCostBreakdown = value));
        builder.AddAttribute(275, "ValueExpression", (Expression<Func<bool>>)(() => UseEstimatedCostBreakdown));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        if (ShowChangeLogDetails)
        {
            BuildDetails(builder);
        }
    }

    /// <summary>
    /// Details section: cost-code amounts on the left, lookups and tags on the right, then notes
    /// and history below.
    /// </summary>
    private void BuildDetails(RenderTreeBuilder builder)
    {
        builder.OpenElement(276, "div");
        builder.AddAttribute(277, "class", "row mt-2");

        builder.OpenElement(278, "div");
        builder.AddAttribute(279, "class", "col-sm-6");
        builder.AddMarkupContent(280, "<h6>Cost Code Breakdown</h6>");
        builder.OpenElement(281, "div");
        builder.AddAttribute(282, "class", "row");
        // Each foreach iteration has its own item variable, so each input's lambdas write to their
        // own cost code.
        foreach (var item in Dto.ChangeLogCostCodes)
        {
            builder.OpenElement(283, "div");
            builder.AddAttribute(284, "class", "col-12 col-md-6");
            builder.OpenComponent<EditCurrency<decimal?>>(285);
            builder.AddAttribute(286, "class", "form-control-sm");
            builder.AddAttribute(287, "LabelTitle", item.Name);
            builder.AddAttribute(288, "LabelWidth", "350");
            builder.AddAttribute(289, "ChangeTracking", false);
            builder.AddAttribute(290, "InputGroupClass", "input-group-sm");
            builder.AddAttribute(291, "PropertyInfo", PropertyReflections.GetChangeLogCostCodeDtoProperties("EstimatedCost"));
            builder.AddAttribute(292, "ValidationFor", (Expression<Func<decimal?>>)(() => item.EstimatedCost));
            builder.AddAttribute(293, "Value", item.EstimatedCost);
            // Writes the cost code directly without restarting the timer. When breakdown is on,
            // the new amount reaches EstimatedCost through BreakdownTotal on the next render.
            builder.AddAttribute(294, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => item.EstimatedCost = value));
            builder.AddAttribute(295, "ValueExpression", (Expression<Func<decimal?>>)(() => item.EstimatedCost));
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(297, "div");
        builder.AddAttribute(298, "class", "col-sm-6");
        builder.OpenElement(299, "div");
        builder.AddAttribute(300, "class", "row");

        builder.OpenElement(301, "div");
        builder.AddAttribute(302, "class", "col-12 col-md-6");
        builder.AddMarkupContent(303, "<h6>Line Item Details</h6>");

        builder.OpenComponent<EditSelect<int?>>(304);
        builder.AddAttribute(305, "class", "form-control-sm");
        builder.AddAttribute(306, "ChangeTracking", false);
        builder.AddAttribute(307, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("ChangeLogReasonLookupId"));
        builder.AddAttribute(308, "ValidationFor", (Expression<Func<int?>>)(() => Dto.ChangeLogReasonLookupId));
        builder.AddAttribute(309, "Value", Dto.ChangeLogReasonLookupId);
        builder.AddAttribute(310, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => Dto.ChangeLogReasonLookupId = value));
        builder.AddAttribute(311, "ValueExpression", (Expression<Func<int?>>)(() => Dto.ChangeLogReasonLookupId));
        builder.AddAttribute(312, "ChildContent", (RenderFragment)(options =>
        {
            // The empty value marks the unselected choice for this nullable field; the impact and
            // requested-by selects below follow the same pattern.
            options.AddMarkupContent(313, "<option value>Select...</option>");
            foreach (var reason in ListDataDto.ChangeLogReasons)
            {
                options.OpenElement(314, "option");
                options.AddAttribute(315, "selected", Dto.ChangeLogReasonLookupId == reason.Value);
                options.AddAttribute(316, "value", reason.Value);
                options.AddContent(317, reason.Text);
                options.CloseElement();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<EditSelect<int?>>(319);
        builder.AddAttribute(320, "class", "form-control-sm");
        builder.AddAttribute(321, "ChangeTracking", false);
        builder.AddAttribute(322, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("ChangeLogImpactLookupId"));
        builder.AddAttribute(323, "ValidationFor", (Expression<Func<int?>>)(() => Dto.ChangeLogImpactLookupId));
        builder.AddAttribute(324, "Value", Dto.ChangeLogImpactLookupId);
        builder.AddAttribute(325, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => Dto.ChangeLogImpactLookupId = value));
        builder.AddAttribute(326, "ValueExpression", (Expression<Func<int?>>)(() => Dto.ChangeLogImpactLookupId));
        builder.AddAttribute(327, "ChildContent", (RenderFragment)(options =>
        {
            options.AddMarkupContent(328, "<option value>Select...</option>");
            foreach (var impact in ListDataDto.ChangeLogImpacts)
            {
                options.OpenElement(329, "option");
                options.AddAttribute(330, "selected", Dto.ChangeLogImpactLookupId == impact.Value);
                options.AddAttribute(331, "value", impact.Value);
                options.AddContent(332, impact.Text);
                options.CloseElement();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<EditSelect<int?>>(334);
        builder.AddAttribute(335, "class", "form-control-sm");
        builder.AddAttribute(336, "ChangeTracking", false);
        builder.AddAttribute(337, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("ChangeLogRequestedByLookupId"));
        builder.AddAttribute(338, "ValidationFor", (Expression<Func<int?>>)(() => Dto.ChangeLogRequestedByLookupId));
        builder.AddAttribute(339, "Value", Dto.ChangeLogRequestedByLookupId);
        builder.AddAttribute(340, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => Dto.ChangeLogRequestedByLookupId = value));
        builder.AddAttribute(341, "ValueExpression", (Expression<Func<int?>>)(() => Dto.ChangeLogRequestedByLookupId));
        builder.AddAttribute(342, "ChildContent", (RenderFragment)(options =>
        {
            options.AddMarkupContent(343, "<option value>Select...</option>");
            foreach (var requestedBy in ListDataDto.ChangeLogRequestedBys)
            {
                options.OpenElement(344, "option");
                options.AddAttribute(345, "selected", Dto.ChangeLogRequestedByLookupId == requestedBy.Value);
                options.AddAttribute(346, "value", requestedBy.Value);
                options.AddContent(347, requestedBy.Text);
                options.CloseElement();
            }
        }));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenElement(349, "div");
        builder.AddAttribute(350, "class", "col-12 col-md-6");
        // Tags go through a typeahead wrapped in EditGeneric, so the field gets the same label and
        // validation handling as the other inputs.
        builder.OpenComponent<EditGeneric<IList<ProjectTagDto>>>(351);
        builder.AddAttribute(352, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("ProjectTags"));
        builder.AddAttribute(353, "ChangeTracking", false);
        builder.AddAttribute(354, "ValidationFor", (Expression<Func<IList<ProjectTagDto>>>)(() => Dto.ProjectTags));
        builder.AddAttribute(355, "ChildContent", (RenderFragment)BuildTagsTypeahead);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(379, "div");
        builder.AddAttribute(380, "class", "row");

        builder.OpenElement(381, "div");
        builder.AddAttribute(382, "class", "col-sm-6");
        builder.AddMarkupContent(383, "<h6>Line Item Notes</h6>");
        builder.OpenComponent<EditTextArea>(384);
        builder.AddAttribute(385, "class", "form-control-sm");
        builder.AddAttribute(386, "ChangeTracking", false);
        builder.AddAttribute(387, "PropertyInfo", PropertyReflections.GetChangeLogDtoProperties("NewNote"));
        builder.AddAttribute(388, "ValidationFor", (Expression<Func<string>>)(() => Dto.NewNote));
        builder.AddAttribute(389, "Value", Dto.NewNote);
        builder.AddAttribute(390, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Dto.NewNote = value));
        builder.AddAttribute(391, "ValueExpression", (Expression<Func<string>>)(() => Dto.NewNote));
        builder.CloseComponent();
        // Shows up to five notes inline; "See All Notes" opens the full dialog.
        if (Dto.Notes != null)
        {
            builder.OpenComponent<ChangeLogNotesList>(392);
            builder.AddAttribute(393, "list", Dto.Notes);
            builder.AddAttribute(394, "ResultsLimit", 5);
            builder.CloseComponent();
            builder.OpenElement(395, "div");
            builder.OpenElement(396, "span");
            builder.AddAttribute(397, "class", "btn btn-link btn-sm pe-auto opacity-100");
            builder.AddAttribute(398, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowChangeLogNotesListDialog));
            builder.AddContent(399, "See All Notes");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(401, "div");
        builder.AddAttribute(402, "class", "col-sm-6");
        builder.AddMarkupContent(403, "<h6>Line Item History</h6>");
        builder.OpenElement(404, "div");
        builder.AddAttribute(405, "class", "card CardNoBackground");
        builder.OpenElement(406, "div");
        builder.AddAttribute(407, "class", "condensedArea px-3");
        if (Dto.Histories != null)
        {
            // Shows the newest five history entries.
            foreach (var history in Dto.Histories.OrderByDescending(o => o.CreatedDateTime).Take(5))
            {
                // Change-tracking data is built lazily from the lookup data, once per entry.
                // Entries without property changes are not shown.
                if (history.DataObj == null)
                {
                    history.SetupChangeLogChangeTracking(ListDataDto);
                }

                if (history.DataObj != null && history.DataObj.PropertyChanges.Any())
                {
                    builder.OpenElement(408, "div");
                    builder.AddAttribute(409, "class", "row gx-1 hover");
                    builder.OpenElement(410, "div");
                    builder.AddAttribute(411, "class", "col-md-5");
                    builder.AddContent(412, history.DateTimeAndName);
                    builder.CloseElement();
                    builder.OpenElement(414, "div");
                    builder.AddAttribute(415, "class", "col");
                    foreach (var propertyChange in history.DataObj.PropertyChanges)
                    {
                        builder.OpenElement(416, "div");
                        builder.OpenComponent<EntityChangeTracking.PropertyChangeTracker>(417);
                        builder.AddAttribute(418, "Dto", propertyChange);
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
        }
        builder.CloseElement();
        builder.CloseElement();
        // "See All History" appears whenever any history exists, even if none of the five latest
        // entries had visible changes.
        if (Dto.Histories != null && Dto.Histories.Count > 0)
        {
            builder.OpenElement(419, "div");
            builder.OpenElement(420, "span");
            builder.AddAttribute(421, "class", "btn btn-link btn-sm pe-auto opacity-100");
            builder.AddAttribute(422, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowChangeLogHistoryListDialog));
            builder.AddContent(423, "See All History");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Static because it reads no card state. The two radios carry true for percent and false for
    /// dollars, and the chosen value reaches ShowMarkupByPercent through the EditRadioGroup's
    /// ValueChanged.
    /// </summary>
    private static void BuildMarkupTypeOptions(RenderTreeBuilder builder)
    {
        builder.OpenElement(185, "div");
        builder.AddAttribute(186, "class", "row pt-2");

        builder.OpenElement(187, "div");
        builder.AddAttribute(188, "class", "col-6 text-end");
        builder.OpenElement(189, "label");
        builder.AddAttribute(190, "class", "form-check-label");
        builder.OpenComponent<InputRadio<bool>>(191);
        builder.AddAttribute(192, "Value", true);
        builder.AddAttribute(193, "class", "form-check-input");
        builder.CloseComponent();
        builder.AddContent(194, " % ");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(196, "div");
        builder.AddAttribute(197, "class", "col-6 text-start");
        builder.OpenElement(198, "label");
        builder.AddAttribute(199, "class", "form-check-label");
        builder.OpenComponent<InputRadio<bool>>(200);
        builder.AddAttribute(201, "Value", false);
        builder.AddAttribute(202, "class", "form-check-input");
        builder.CloseComponent();
        builder.AddContent(203, " $ ");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Multi-select typeahead whose values are proposal ids, via ProposalsBindConverter; selected
    /// items show the customer name. Changes go through SelectedProposals, so they restart the
    /// timer.
    /// </summary>
    private void BuildProposalsTypeahead(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BlazoredTypeahead<ProposalDto, int>>(69);
        builder.AddAttribute(70, "SearchMethod", (Func<string, Task<IEnumerable<ProposalDto>>>)SearchProposals);
        builder.AddAttribute(71, "placeholder", "Search...");
        builder.AddAttribute(72, "ConvertMethod", (Func<ProposalDto, int>)ProposalsBindConverter);
        builder.AddAttribute(73, "EnableDropDown", true);
        builder.AddAttribute(74, "ShowDropDownOnFocus", true);
        builder.AddAttribute(75, "Disabled", IsReadonly);
        builder.AddAttribute(76, "Values", SelectedProposals);
        builder.AddAttribute(77, "ValuesChanged", EventCallback.Factory.Create<IList<int>>(this, values => SelectedProposals = values));
        builder.AddAttribute(78, "ValuesExpression", (Expression<Func<IList<int>>>)(() => SelectedProposals));
        builder.AddAttribute(79, "NotFoundTemplate", (RenderFragment<string>)(context => notFound => notFound.AddContent(80, "Nothing Found")));
        builder.AddAttribute(81, "SelectedTemplate", (RenderFragment<int>)(selected => selectedBuilder =>
        {
            // Single throws if the selected id is not in ProposalListDto or appears there more
            // than once.
            var proposal = ProposalListDto.ProposalDtos.Single(s => s.ProposalId == selected);
            selectedBuilder.OpenElement(82, "div");
            selectedBuilder.AddContent(83, proposal.CustomerName);
            selectedBuilder.CloseElement();
        }));
        builder.AddAttribute(84, "ResultTemplate", (RenderFragment<ProposalDto>)(resultDto => resultBuilder =>
        {
            resultBuilder.OpenElement(85, "div");
            resultBuilder.AddContent(86, resultDto.CustomerName);
            resultBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Single-select change order typeahead; picking one writes Dto directly without restarting the
    /// timer. Typing an unknown number offers to add it through AddNewChangeOrder.
    /// </summary>
    private void BuildChangeOrderTypeahead(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BlazoredTypeahead<ChangeOrderDto, ChangeOrderDto>>(93);
        builder.AddAttribute(94, "SearchMethod", (Func<string, Task<IEnumerable<ChangeOrderDto>>>)SearchChangeOrders);
        builder.AddAttribute(95, "placeholder", "Search or type in a new Change Order ID...");
        builder.AddAttribute(96, "AddItemOnEmptyResultMethod", (Func<string, Task<ChangeOrderDto>>)AddNewChangeOrder);
        builder.AddAttribute(97, "EnableDropDown", true);
        builder.AddAttribute(98, "ShowDropDownOnFocus", true);
        builder.AddAttribute(99, "Disabled", IsReadonly);
        builder.AddAttribute(100, "Value", Dto.SelectedChangeOrder);
        builder.AddAttribute(101, "ValueChanged", EventCallback.Factory.Create<ChangeOrderDto>(this, value => Dto.SelectedChangeOrder = value));
        builder.AddAttribute(102, "ValueExpression", (Expression<Func<ChangeOrderDto>>)(() => Dto.SelectedChangeOrder));
        builder.AddAttribute(103, "NotFoundTemplate", (RenderFragment<string>)(context => notFound => notFound.AddContent(104, "Nothing Found")));
        builder.AddAttribute(105, "SelectedTemplate", (RenderFragment<ChangeOrderDto>)(selected => selectedBuilder =>
            selectedBuilder.AddContent(106, selected.ExternalChangeOrderNumber)));
        builder.AddAttribute(107, "ResultTemplate", (RenderFragment<ChangeOrderDto>)(resultDto => resultBuilder =>
        {
            resultBuilder.OpenElement(108, "div");
            resultBuilder.AddContent(109, resultDto.ExternalChangeOrderNumber);
            resultBuilder.CloseElement();
        }));
        builder.AddAttribute(110, "AddItemTemplate", (RenderFragment<string>)(searchText => addBuilder =>
        {
            addBuilder.AddMarkupContent(111, "Add \"");
            addBuilder.AddContent(112, searchText);
            addBuilder.AddMarkupContent(113, "\" as a new Change Order <br>\nThe newly added Change order will be selected after being added.");
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Multi-select tags. Searching starts after one character, and unknown text can be added as a
    /// new tag through AddNewTag. Tag changes write to Dto directly.
    /// </summary>
    private void BuildTagsTypeahead(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BlazoredTypeahead<ProjectTagDto, ProjectTagDto>>(356);
        builder.AddAttribute(357, "SearchMethod", (Func<string, Task<IEnumerable<ProjectTagDto>>>)SearchTags);
        builder.AddAttribute(358, "MinimumLength", 1);
        builder.AddAttribute(359, "placeholder", "Search or type in a new tag");
        builder.AddAttribute(360, "AddItemOnEmptyResultMethod", (Func<string, Task<ProjectTagDto>>)AddNewTag);
        builder.AddAttribute(361, "EnableDropDown", true);
        builder.AddAttribute(362, "ShowDropDownOnFocus", true);
        builder.AddAttribute(363, "Disabled", IsReadonly);
        builder.AddAttribute(364, "Values", Dto.ProjectTags);
        builder.AddAttribute(365, "ValuesChanged", EventCallback.Factory.Create<IList<ProjectTagDto>>(this, values => Dto.ProjectTags = values));
        builder.AddAttribute(366, "ValuesExpression", (Expression<Func<IList<ProjectTagDto>>>)(() => Dto.ProjectTags));
        builder.AddAttribute(367, "NotFoundTemplate", (RenderFragment<string>)(context => notFound => notFound.AddContent(368, "Nothing Found")));
        builder.AddAttribute(369, "SelectedTemplate", (RenderFragment<ProjectTagDto>)(selected => selectedBuilder =>
            selectedBuilder.AddContent(370, selected.Name)));
        builder.AddAttribute(371, "ResultTemplate", (RenderFragment<ProjectTagDto>)(resultDto => resultBuilder =>
        {
            resultBuilder.OpenElement(372, "div");
            resultBuilder.AddContent(373, resultDto.Name);
            resultBuilder.CloseElement();
        }));
        builder.AddAttribute(374, "AddItemTemplate", (RenderFragment<string>)(searchText => addBuilder =>
        {
            addBuilder.AddMarkupContent(375, "Add \"");
            addBuilder.AddContent(376, searchText);
            addBuilder.AddMarkupContent(377, "\" as a new tag <br>\nThe newly added tag will be selected after being added.");
        }));
        builder.CloseComponent();
    }

    #endregion
}
