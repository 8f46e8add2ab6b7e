/*
 * Shows a modal where a user reviews a project's change logs, checks an agreement box and submits
 * the contract. OnInitializedAsync loads the page data and keeps two copies, an untouched
 * DtoOriginal and an editable Dto made by a JSON round trip. BuildRenderTree draws the modal
 * shell, and BuildModalBody draws the form once Dto exists. Whenever the change log list reports a
 * change, CalculateFinancialWorkTypeBreakdown rebuilds the financial lines from Included items.
 * Save posts the filtered Dto and closes the modal, while Cancel asks for confirmation first when
 * dataUpdated is true.
 */
using Blazored.FluentValidation;
using Blazored.Modal;
using Blazored.Modal.Services;
using Blazored.Toast.Configuration;
using Blazored.Toast.Services;
using MELVATIA.Common.Constants;
using MELVATIA.Common.Enums;
using MELVATIA.Common.Resources;
using MELVATIA.Common.UserIdentity;
using MELVATIA.Infrastructure.Dtos;
using MELVATIA.Infrastructure.Dtos.Gateway;
using MELVATIA.Infrastructure.Dtos.Gateway.ChangeLogs;
using MELVATIA.Model;
using MELVATIA.Web.Client.Common.Extensions;
using MELVATIA.Web.Client.Common.Helpers;
using MELVATIA.Web.Client.Common.Services;
using MELVATIA.Web.Client.Common.Shared;
using MELVATIA.Web.Common;
using MELVATIA.Web.Common.Services;
using MELVATIA.Web.Common.UserIdentity;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MELVATIA.Infrastructure.Dtos.ChangeLog;

namespace MELVATIA.Web.Client.Common.Modals
{
    public class ContractReviewDialog : ComponentBase
    {
        /// <summary>
        /// Supplied by the modal host. It provides the title shown in the header and the
        /// CloseAsync/CancelAsync calls that end the dialog.
        /// </summary>
        [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; }
        [Inject] IModalService modalService { get; set; }
        [Inject] IToastService toastService { get; set; }
        [Inject] CommonAuthorizedClient authorizedClient { get; set; }
        [CascadingParameter] private Task<AuthenticationState> authenticationStateTask { get; set; }
        [Parameter] public int ProjectId { get; set; }
        /// <summary>
        /// Set in OnInitializedAsync before Dto is assigned. BuildModalBody only runs once Dto is
        /// non-null, so it can read this without a null check.
        /// </summary>
        private UserClaimBuilder userInfo;
        [Inject] IStringLocalizer<SharedResource> SharedLocalizer { get; set; }


        private bool IsSaving { get; set; }

        public ContractReviewPageDto Dto { get; set; }

        //Onload copy of the data so we know if we need to save it or not when they go to save. 
        public ContractReviewPageDto DtoOriginal { get; set; }

        /// <summary>
        /// Bound to the editable Dto, never to DtoOriginal, so validation and field tracking follow
        /// the user's edits.
        /// </summary>
        private EditContext editContext;

        /// <summary>
        /// Compares the two ProjectChangeLogsDto values with the != operator. When the load
        /// returned null, both sides are null and this is false, so Cancel closes without
        /// prompting.
        /// </summary>
        private bool dataUpdated => Dto?.ProjectChangeLogsDto != DtoOriginal?.ProjectChangeLogsDto;

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diffing can match frames between
        /// renders. New frames need new unique numbers rather than reused or reordered ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"modal-backdrop fade show\"></div>\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "modal fade show d-block");
            builder.AddAttribute(3, "tabindex", "-1");
            builder.AddAttribute(4, "role", "dialog");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "modal-dialog modal-xl");
            builder.AddAttribute(7, "role", "document");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "modal-content");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "modal-header");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col");
            builder.OpenElement(14, "h5");
            builder.AddAttribute(15, "class", "modal-title");
            builder.AddContent(16, BlazoredModal.Title);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(17, "\n        ");
            builder.OpenElement(18, "button");
            builder.AddAttribute(19, "type", "button");
            builder.AddAttribute(20, "class", "btn-close");
            builder.AddAttribute(21, "aria-label", "Close");
            // The header close button also goes through Cancel, so it gets the same discard prompt
            // as the footer button.
            builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.CloseElement();
            builder.CloseElement();

            // Dto stays null while loading and also stays null if the server returned nothing, in
            // which case the busy indicator remains showing.
            if (Dto == null)
            {
                builder.OpenComponent<BusyIndicator>(23);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<EditForm>(24);
                builder.AddAttribute(25, "EditContext", editContext);
                // OnValidSubmit only fires after both validators attached in BuildModalBody pass,
                // so Save never runs on an invalid form.
                builder.AddAttribute(26, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Save));
                // The EditContext argument is ignored, and the lambda returns the BuildModalBody
                // method group as the form's content.
                builder.AddAttribute(27, "ChildContent", (RenderFragment<EditContext>)(context => BuildModalBody));
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildModalBody(RenderTreeBuilder builder)
        {
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "modal-body");
            builder.OpenComponent<DataAnnotationsValidator>(30);
            builder.CloseComponent();
            builder.AddMarkupContent(31, "\n            ");
            builder.OpenComponent<FluentValidationValidator>(32);
            builder.CloseComponent();
            builder.AddMarkupContent(33, "\n            ");
            builder.OpenComponent<ValidationSummary>(34);
            builder.CloseComponent();
            builder.AddMarkupContent(35, "\n\n            ");

            builder.OpenComponent<FinancialDisplay>(36);
            builder.AddAttribute(37, "Dto", Dto.ContractFinancials);
            builder.CloseComponent();
            builder.AddMarkupContent(38, "\n\n            ");
            builder.AddMarkupContent(39, "<div>Items below with a status of Included will be calculated in the values above.  Items with a status of pending <u>are not</u> included in the contract values above.  Please review below, then check the box and click the Submit button to continue.</div>\n\n            ");

            builder.OpenComponent<MELVATIA.Web.Client.Common.ChangeLogs.ChangeLogList>(40);
            builder.AddAttribute(41, "UseProposalData", false);
            builder.AddAttribute(42, "projectId", ProjectId);
            builder.AddAttribute(43, "Dto", Dto.ProjectChangeLogsDto);
            // Gives the list a lookup of original rows keyed by ChangeLogId. ToDictionary throws
            // if two original rows share an id.
            builder.AddAttribute(44, "DtoOriginal", DtoOriginal?.ProjectChangeLogsDto?.ChangeLogs.ToDictionary(k => k.ChangeLogId, v => v));
            builder.AddAttribute(45, "UsePreContractData", true);
            builder.AddAttribute(46, "ShowFilters", false);
            builder.AddAttribute(47, "ListData", Dto.ChangeLogListDataDto);
            // Lets the list trigger a recalculation, so the FinancialDisplay components above
            // reflect status changes made in the list.
            builder.AddAttribute(48, "ChangeLogCalculationUpdate", EventCallback.Factory.Create(this, CalculateFinancialWorkTypeBreakdown));
            builder.CloseComponent();
            builder.AddMarkupContent(49, "\n\n            ");

            builder.OpenComponent<Card>(50);
            builder.AddAttribute(51, "CardClass", "approval-box");
            builder.AddAttribute(52, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<FinancialDisplay>(53);
                // This is the same ContractFinancials object as the first FinancialDisplay, so
                // both summaries show identical figures.
                cardBuilder.AddAttribute(54, "Dto", Dto.ContractFinancials);
                cardBuilder.AddAttribute(55, "CSSClass", "financialcardTransparent");
                cardBuilder.CloseComponent();
                cardBuilder.AddMarkupContent(56, "\n\n              ");
                cardBuilder.OpenComponent<MELVATIA.Web.Client.Common.FormControls.EditCheckbox>(57);
                cardBuilder.AddAttribute(58, "PropertyInfo", PropertyReflections.GetContractReviewPageDtoProperty("ReviewAndAgree"));
                cardBuilder.AddAttribute(59, "Value", Dto.ReviewAndAgree);
                cardBuilder.AddAttribute(60, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Dto.ReviewAndAgree = value));
                cardBuilder.AddAttribute(61, "ValueExpression", (Expression<Func<bool>>)(() => Dto.ReviewAndAgree));
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // The TPAC section renders only when the company has the module active and the user
            // passes the TPACView policy.
            if (userInfo.CompanySettingsData.Modules[ModulesEnum.TPAC].IsActive)
            {
                builder.OpenComponent<AuthorizeView>(62);
                builder.AddAttribute(63, "Policy", "TPACView");
                builder.AddAttribute(64, "ChildContent", (RenderFragment<AuthenticationState>)(TPACContext => tpacBuilder =>
                {
                    tpacBuilder.OpenElement(65, "fieldset");
                    // A disabled fieldset makes every input inside it read-only for users without
                    // TPACAddEditDelete, while still showing the data.
                    tpacBuilder.AddAttribute(66, "disabled", !userInfo.UserPolicies.TPACAddEditDelete);
                    tpacBuilder.OpenComponent<Card>(67);
                    tpacBuilder.AddAttribute(68, "Title", SharedLocalizer["TPAC"].Value);
                    tpacBuilder.AddAttribute(69, "AllowToggle", true);
                    tpacBuilder.AddAttribute(70, "ProjectId", ProjectId);
                    tpacBuilder.AddAttribute(71, "ChildContent", (RenderFragment)(setupBuilder =>
                    {
                        setupBuilder.OpenComponent<ProjectSetupTPAC>(72);
                        setupBuilder.AddAttribute(73, "Dto", Dto.TPACProjectDto);
                        // DtoOriginal is non-null here because Dto is only ever created from a
                        // non-null DtoOriginal.
                        setupBuilder.AddAttribute(74, "DtoOriginal", DtoOriginal.TPACProjectDto);
                        setupBuilder.AddAttribute(75, "ProjectLists", Dto.TPACProjectLists);
                        setupBuilder.CloseComponent();
                    }));
                    tpacBuilder.CloseComponent();
                    tpacBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.AddMarkupContent(76, "\n          ");
            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "modal-footer");
            builder.OpenComponent<ValidationSummary>(79);
            builder.CloseComponent();
            builder.AddMarkupContent(80, "\n            ");
            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "col text-end");
            builder.OpenElement(83, "button");
            builder.AddAttribute(84, "type", "button");
            builder.AddAttribute(85, "class", "btn btn-outline-warning");
            builder.AddAttribute(86, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddMarkupContent(87, "<i class=\"fas fa-window-close\"></i> Cancel");
            builder.CloseElement();
            builder.AddMarkupContent(88, "\n              ");
            // Raw markup is used because a type=submit button needs no handler: clicking it
            // submits the surrounding EditForm, which validates and then calls Save.
            builder.AddMarkupContent(89, "<button type=\"submit\" class=\"btn btn-primary me-2\"><i class=\"far fa-save\"></i> Submit</button>");
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // The cascading authentication task must resolve first, because userInfo is needed
            // before the body can render.
            var authState = await authenticationStateTask;
            userInfo = new UserClaimBuilder(authState.User);

            DtoOriginal = await authorizedClient.GetContractReviewPage(ProjectId);
            if (DtoOriginal != null)
            {
                // Serializing and deserializing makes Dto a separate object graph, so edits to Dto
                // leave DtoOriginal as the on-load snapshot.
                Dto = TextJsonSerializer.DeserializeJson<ContractReviewPageDto>(TextJsonSerializer.SerializeJson(DtoOriginal));

                editContext = new EditContext(Dto);

                // Fills ContractFinancials before the first render of the form; otherwise the
                // summaries would show the server values, not the Included-only breakdown.
                CalculateFinancialWorkTypeBreakdown();
            }

        }

        private async Task Save()
        {
            IsSaving = true;

            // This check runs on the full list, before blank and removed lines are filtered out.
            // An Included row that is blank or removed still satisfies it.
            if(!Dto.ProjectChangeLogsDto.ChangeLogs.Any(x => x.CurrentStatus == ChangeLogStatusTypeEnum.Included))
            {
                var modalParams = new ModalParameters();
                modalParams.Add("MainText", "You must include at least one item in the contract to proceed!");

                await modalService.Show<AlertDialog>("No Items Selected to Contract!", modalParams, new ModalOptions()
                {
                    UseCustomLayout = true
                }).Result;

                // Resetting here leaves the dialog open and editable after the alert is dismissed.
                IsSaving = false;
                return;
            }

            // This reassignment changes Dto itself. The posted list excludes blank and removed
            // rows, and those rows stay gone from Dto even if the save fails.
            Dto.ProjectChangeLogsDto.ChangeLogs = Dto.ProjectChangeLogsDto.ChangeLogs.Where(x => !x.IsBlankLine && !x.Removed).ToList();

            var saved = await authorizedClient.SaveContractReviewPage(Dto);
            // A null response counts as failure; the modal stays open and only a toast is shown.
            if (saved != null)
            {
                // The caller receives the edited TPAC project data as the modal's result.
                await BlazoredModal.CloseAsync(ModalResult.Ok(Dto.TPACProjectDto));
            }
            else
            {
                toastService.ShowError("There was an error saving your data.  Please try again");
            }

            IsSaving = false;
        }

        private async Task Cancel()
        {
            if (dataUpdated)
            {
                var modalParams = new ModalParameters();
                modalParams.Add("MainText", "You have unsaved changes that will be discarded.  Are you sure you want to cancel?");

                // Awaiting Result blocks until the user answers the confirmation dialog.
                var discardConfirmation = await modalService.Show<ConfirmDialog>("Cancel & Discard Changes", modalParams, new ModalOptions()
                {
                    UseCustomLayout = true
                })
                .Result;

                // Declining the confirmation keeps the review dialog open with its edits intact.
                if (discardConfirmation.Cancelled)
                {
                    return;
                }
            }

            await BlazoredModal.CancelAsync();
        }

        /// <summary>
        /// Rebuilds ContractFinancials.FinancialLineItems from scratch, with a "Total Contract"
        /// line first and then one line per project work type, using only Included change logs. For
        /// example, take Included items priced 100 (work type A) and 50 (work type B), plus a
        /// Pending item priced 30. The result is Total Contract 150, A 100 and B 50; the 30 is
        /// ignored.
        /// </summary>
        public void CalculateFinancialWorkTypeBreakdown()
        {
            //Calculate the financials for display by work type
            List<FinancialLineItemDto> newLineItems = new List<FinancialLineItemDto>();

            // Only Included rows count, which matches the notice shown above the change log list.
            var filteredChangeLogs = Dto.ProjectChangeLogsDto.ChangeLogs.Where(x => x.CurrentStatus == ChangeLogStatusTypeEnum.Included).ToList();
            // The list of work types comes from ProjectTypes in the list data, not from the change
            // logs. A work type with no Included items still gets a line, summed over an empty
            // set.
            var workTypes = Dto.ChangeLogListDataDto.ProjectTypes.ToList();

            // Replacing the list, rather than clearing or appending, keeps repeated recalculations
            // from stacking duplicate lines.
            Dto.ContractFinancials.FinancialLineItems = new List<FinancialLineItemDto>();

            //Do the Totals
            var financialsSummations = filteredChangeLogs.GetAggregateForAllNumericProperties(IEnumerableExtensions.AggregateFunction.Sum, new[] { "CurrentStatus" });

            Dto.ContractFinancials.FinancialLineItems.Add(new FinancialLineItemDto
            {
                LineItemName = "Total Contract",
                TotalValue = financialsSummations.SubmittedPrice,
                Cost = financialsSummations.EstimatedCost,
                LaborCost = financialsSummations.EstimatedLaborCost,
                LaborHours = financialsSummations.EstimatedLaborHours
            });

            // The loop preserves the order of ProjectTypes in the output lines after the total.
            foreach (WorkTypeLookupDto workType in workTypes)
            {
                var workTypeItems = filteredChangeLogs.Where(x => x.WorkTypeLookupId == workType.WorkTypeLookupId);
                var workTypeSummations = workTypeItems.GetAggregateForAllNumericProperties(IEnumerableExtensions.AggregateFunction.Sum, new[] { "CurrentStatus" });


                // newLineItems starts empty on every call, so a match is found only when two work
                // types share a Name. The later one then overwrites that line's figures instead of
                // adding a second line.
                var financials = newLineItems.Where(x => x.LineItemName == workType.Name).FirstOrDefault();
                if (financials == null)
                {
                    financials = new FinancialLineItemDto();
                    newLineItems.Add(financials);
                }

                financials.LineItemName = workType.Name;
                financials.TotalValue = workTypeSummations.SubmittedPrice;
                financials.Cost = workTypeSummations.EstimatedCost;
                financials.LaborCost = workTypeSummations.EstimatedLaborCost;
                financials.LaborHours = workTypeSummations.EstimatedLaborHours;
            }

            // The per-type lines are appended after the total, so the total is always the first
            // item in FinancialLineItems.
            Dto.ContractFinancials.FinancialLineItems.AddRange(newLineItems);
        }
    }
}
