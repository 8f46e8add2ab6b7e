/*
 * Shows a modal listing every submitted proposal whose financials have changed, each with
 * previous, change and new financial rows, plus an approval checkbox, revision name and bid due
 * date. OnParametersSet builds an EditContext over the passed ProposalList, and BuildRenderTree
 * wraps BuildFormContent in an EditForm bound to it, with data annotation and FluentValidation
 * validators. The inputs write straight into the ProposalDto objects inside that list. On a valid
 * submit, Save closes the modal and returns the same, now edited, list; the header close button
 * and Cancel cancel it instead. The markup is built by hand with RenderTreeBuilder, using regions
 * so that helper methods can reuse sequence numbers.
 */
using Blazored.FluentValidation;
using Blazored.Modal;
using Blazored.Modal.Services;
using MELVATIA.Common.Enums;
using MELVATIA.Common.SerializedObjects;
using MELVATIA.Infrastructure.Dtos.PnB.Proposals;
using MELVATIA.Web.Client.Common.FormControls;
using MELVATIA.Web.Client.Common.Helpers;
using MELVATIA.Web.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;

namespace MELVATIA.Web.Client.Common.Modals
{
  public class ProposalVersionChangeDialog : ComponentBase
  {
    /// <summary>
    /// Created again on every parameter set; the validators and input controls inside the form
    /// attach to this context.
    /// </summary>
    private EditContext editContext;

    /// <summary>
    /// Supplies the dialog title and the close and cancel operations, so the component must be
    /// shown inside a Blazored modal.
    /// </summary>
    [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; }

    [Parameter] public ProposalListDto ProposalList { get; set; }

    [Inject] private IModalService modalService { get; set; }

    protected override void OnParametersSet()
    {
      // A new context over the list means any validation messages tied to an earlier context are
      // dropped when parameters change.
      editContext = new EditContext(ProposalList);
    }

    async Task Save()
    {
      // The result is the same ProposalList instance the caller passed in, carrying the values the
      // inputs wrote into its proposals.
      await BlazoredModal.CloseAsync(ModalResult.Ok(ProposalList));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
      // The backdrop is static markup rendered as a sibling ahead of the dialog element.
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
      builder.OpenComponent<EditForm>(10);
      builder.AddAttribute(11, "EditContext", editContext);
      // EditForm calls Save only after validating the context, so every validator attached below
      // must report no errors first.
      builder.AddAttribute(12, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Save));
      // The form's context argument is ignored because it is the same object held in editContext.
      builder.AddAttribute(13, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder => BuildFormContent(formBuilder)));
      builder.CloseComponent();
      builder.CloseElement();
      builder.CloseElement();
      builder.CloseElement();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
      builder.OpenElement(0, "div");
      builder.AddAttribute(1, "class", "modal-header");
      builder.OpenElement(2, "div");
      builder.AddAttribute(3, "class", "col");
      builder.OpenElement(4, "h5");
      builder.AddAttribute(5, "class", "modal-title");
      builder.AddContent(6, BlazoredModal.Title);
      builder.CloseElement();
      builder.CloseElement();
      builder.OpenElement(7, "button");
      builder.AddAttribute(8, "type", "button");
      builder.AddAttribute(9, "class", "btn-close");
      builder.AddAttribute(10, "aria-label", "Close");
      // Cancelling returns no data, but values already typed stay on the proposal objects, because
      // each input writes to them as it changes.
      builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BlazoredModal.CancelAsync()));
      builder.CloseElement();
      builder.CloseElement();

      builder.OpenElement(12, "div");
      builder.AddAttribute(13, "class", "modal-body");
      // Both validators attach to the same edit context, and ValidationSummary lists the messages
      // from both.
      builder.OpenComponent<DataAnnotationsValidator>(14);
      builder.CloseComponent();
      builder.OpenComponent<FluentValidationValidator>(15);
      builder.CloseComponent();
      builder.OpenComponent<ValidationSummary>(16);
      builder.CloseComponent();
      builder.AddMarkupContent(17, "<div class=\"alert alert-primary\" role=\"alert\">\n            Please review the proposal below, then check the box.  You will now enter a new version name and bid due date, then click save. If you do not approve of the changes, click cancel.\n          </div>");

      // The query is deferred and runs on each render. OrderBy on a bool puts false before true,
      // so with proposals A (primary) and B (not primary), B is listed first and the primary
      // proposal comes last.
      var changedProposals = ProposalList.ProposalDtos
        .Where(x => x.FinancialsHaveChanged && x.StatusTypeId == ProjectStatusTypeEnum.Submitted)
        .OrderBy(x => x.IsPrimaryProposal);

      foreach (var proposal in changedProposals)
      {
        // Each pass through the loop reuses sequence numbers 18 to 21, and no key is set, so cards
        // are matched by position between renders.
        builder.OpenComponent<Card>(18);
        // The foreach variable is fresh on each pass, so each card's lambda binds to its own
        // proposal.
        builder.AddAttribute(19, "ChildContent", (RenderFragment)(cardBuilder => BuildProposalSummary(cardBuilder, proposal)));
        builder.CloseComponent();

        builder.OpenComponent<Card>(20);
        builder.AddAttribute(21, "CardClass", "approval-box");
        builder.AddAttribute(22, "ChildContent", (RenderFragment)(cardBuilder => BuildApproval(cardBuilder, proposal)));
        builder.CloseComponent();
      }
      // Closes the modal-body div.
      builder.CloseElement();

      builder.OpenElement(23, "div");
      builder.AddAttribute(24, "class", "modal-footer");
      builder.OpenElement(25, "div");
      builder.AddAttribute(26, "class", "col text-end");
      builder.OpenElement(27, "button");
      builder.AddAttribute(28, "type", "button");
      builder.AddAttribute(29, "class", "btn btn-outline-warning");
      builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BlazoredModal.CancelAsync()));
      builder.AddMarkupContent(31, "<i class=\"fas fa-window-close\"></i> Cancel");
      builder.CloseElement();
      builder.AddMarkupContent(32, "\n            ");
      // Being a submit button inside the EditForm, this triggers validation and then
      // OnValidSubmit.
      builder.AddMarkupContent(33, "<button type=\"submit\" class=\"btn btn-primary me-2\"><i class=\"far fa-save\"></i> Submit</button>");
      builder.CloseElement();
      builder.CloseElement();
    }

    private static void BuildProposalSummary(RenderTreeBuilder builder, ProposalDto proposal)
    {
      builder.OpenElement(0, "div");
      builder.AddAttribute(1, "class", "row");
      builder.OpenElement(2, "div");
      builder.AddAttribute(3, "class", "col-3");
      builder.AddMarkupContent(4, "\n                  Proposal For: ");
      builder.OpenElement(5, "b");
      builder.AddContent(6, proposal.CustomerName);
      builder.CloseElement();
      builder.CloseElement();
      builder.OpenElement(7, "div");
      builder.AddAttribute(8, "class", "col-3");
      builder.AddMarkupContent(9, "\n                  Proposal #: ");
      builder.OpenElement(10, "b");
      builder.AddContent(11, proposal.ProposalNumber);
      builder.CloseElement();
      builder.CloseElement();
      builder.OpenElement(12, "div");
      builder.AddAttribute(13, "class", "col-3");
      // The column is rendered even when empty, which keeps the row at four equal columns.
      if (proposal.IsPrimaryProposal)
      {
        builder.AddMarkupContent(14, "<p class=\"text-primary\">PRIMARY PROPOSAL</p>");
      }
      builder.CloseElement();
      builder.OpenElement(15, "div");
      builder.AddAttribute(16, "class", "col-3");
      builder.AddMarkupContent(17, "\n                  Proposal Status: ");
      builder.OpenElement(18, "b");
      builder.AddContent(19, EnumExtensions.GetDisplayName(proposal.StatusTypeId));
      builder.CloseElement();
      builder.CloseElement();
      builder.CloseElement();

      builder.OpenElement(20, "div");
      builder.AddAttribute(21, "class", "table-responsive-sm");
      builder.OpenElement(22, "table");
      builder.AddAttribute(23, "class", "table");
      builder.AddMarkupContent(24, "<thead><tr><th style=\"width:160px\"></th>\n                      <th class=\"text-end\">Estimated Composite Rate</th>\n                      <th class=\"text-end\">Estimated Labor Hours</th>\n                      <th class=\"text-end\">Estimated Labor Cost</th>\n                      <th class=\"text-end\">Estimated Cost</th>\n                      <th class=\"text-end\">Contract Amount</th>\n                      <th class=\"text-end\">Estimated Profit</th>\n                      <th class=\"text-end\">Estimated Profit Margin</th></tr></thead>\n                  ");
      builder.OpenElement(25, "tbody");
      // Rows are drawn in a fixed order: previous version, computed changes, then new version.
      var changes = proposal.GetChanges();
      AddFinancialRow(builder, 26, "Previous Version", null, proposal.CurrentVersion);
      AddFinancialRow(builder, 27, "Changes", null, changes);
      AddFinancialRow(builder, 28, "New Version", "text-primary", proposal.NewVersion);
      builder.CloseElement();
      builder.CloseElement();
      builder.CloseElement();
    }

    /// <summary>
    /// Each row opens its own region, so the inner numbers 0 to 10 can repeat across the three
    /// calls, and the outer 26, 27 and 28 tell them apart.
    /// </summary>
    private static void AddFinancialRow(RenderTreeBuilder builder, int sequence, string label, string rowClass, FinancialLineItemData data)
    {
      builder.OpenRegion(sequence);
      builder.OpenElement(0, "tr");
      // Without a class, no attribute is emitted; only the new version row passes "text-primary".
      if (rowClass != null)
      {
        builder.AddAttribute(1, "class", rowClass);
      }
      builder.OpenElement(2, "td");
      builder.AddContent(3, label);
      builder.CloseElement();
      // "C" formats currency by the current culture. For example, 45.5 under en-US gives "$45.50
      // p/hr".
      AddAmountCell(builder, 4, data.CompositeRate.ToString("C") + " p/hr");
      // A null hour count shows as 0. "n0" rounds and groups digits, so 1234.6 becomes "1,235
      // hrs".
      AddAmountCell(builder, 5, string.Format("{0:n0}", data.LaborHours.GetValueOrDefault()) + " hrs");
      // A null amount shows a bare 0 rather than a formatted currency zero. The object cast gives
      // both branches of the conditional a common type.
      AddAmountCell(builder, 6, data.LaborCost.HasValue ? data.LaborCost.Value.ToString("C") : (object)0);
      AddAmountCell(builder, 7, data.Cost.HasValue ? data.Cost.Value.ToString("C") : (object)0);
      AddAmountCell(builder, 8, data.TotalValue.HasValue ? data.TotalValue.Value.ToString("C") : (object)0);
      AddAmountCell(builder, 9, data.ProfitDollars.ToString("C"));
      // The margin is rounded to a whole number and given a "%" sign with no scaling, so 12.4
      // shows "12%".
      AddAmountCell(builder, 10, string.Format("{0:n0}", data.ProfitMargin) + "%");
      builder.CloseElement();
      builder.CloseRegion();
    }

    /// <summary>
    /// The region lets each cell use sequences 0 to 2 no matter which column position the caller
    /// passes.
    /// </summary>
    private static void AddAmountCell(RenderTreeBuilder builder, int sequence, object content)
    {
      builder.OpenRegion(sequence);
      builder.OpenElement(0, "td");
      builder.AddAttribute(1, "class", "text-end");
      builder.AddContent(2, content);
      builder.CloseElement();
      builder.CloseRegion();
    }

    private void BuildApproval(RenderTreeBuilder builder, ProposalDto proposal)
    {
      builder.OpenComponent<EditCheckbox>(0);
      // The control gets the property metadata by name from the helper, so this string has to
      // match the ProposalDto property name.
      builder.AddAttribute(1, "PropertyInfo", PropertyReflections.GetProposalDtoProperty("ChangesReviewed"));
      builder.AddAttribute(2, "Value", proposal.ChangesReviewed);
      // ValueChanged writes into the proposal at once, and ValueExpression names the field so the
      // EditContext can track it and attach validation messages to it.
      builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => proposal.ChangesReviewed = value));
      builder.AddAttribute(4, "ValueExpression", (Expression<Func<bool>>)(() => proposal.ChangesReviewed));
      builder.CloseComponent();

      builder.OpenElement(5, "div");
      builder.AddAttribute(6, "class", "row");
      builder.OpenElement(7, "div");
      builder.AddAttribute(8, "class", "col-sm-6");
      builder.OpenComponent<EditText>(9);
      builder.AddAttribute(10, "PropertyInfo", PropertyReflections.GetProposalDtoProperty("RevisionName"));
      // ValidationFor passes the same field so the text control can show that field's messages.
      builder.AddAttribute(11, "ValidationFor", (Expression<Func<string>>)(() => proposal.RevisionName));
      builder.AddAttribute(12, "Value", proposal.RevisionName);
      builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => proposal.RevisionName = value));
      builder.AddAttribute(14, "ValueExpression", (Expression<Func<string>>)(() => proposal.RevisionName));
      builder.CloseComponent();
      builder.CloseElement();

      builder.OpenElement(15, "div");
      builder.AddAttribute(16, "class", "col-sm-6");
      // The nullable type argument lets a cleared date be stored as null instead of a default
      // date.
      builder.OpenComponent<EditDate<DateTime?>>(17);
      builder.AddAttribute(18, "PropertyInfo", PropertyReflections.GetProposalDtoProperty("BidDueDate"));
      builder.AddAttribute(19, "ValidationFor", (Expression<Func<DateTime?>>)(() => proposal.BidDueDate));
      builder.AddAttribute(20, "Value", proposal.BidDueDate);
      builder.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => proposal.BidDueDate = value));
      builder.AddAttribute(22, "ValueExpression", (Expression<Func<DateTime?>>)(() => proposal.BidDueDate));
      builder.CloseComponent();
      builder.CloseElement();
      builder.CloseElement();
    }
  }
}
