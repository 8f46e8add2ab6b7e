/*
 * Renders a TPAC project setup form as a Blazor render tree. It has a Yes/No radio group bound to
 * Dto.UseTPAC, then a radio group bound to Dto.SinglePointOfReviewScheduleTypeLookupId whose
 * options come from ProjectLists.ScheduleTypes. Both groups write changes straight into the Dto
 * instance passed in by the parent. The schedule group is enabled only while UseTPAC is true. Each
 * change callback is bound to this component, so picking Yes or No re-renders it and refreshes
 * that enabled state.
 */
using System;
using System.Linq.Expressions;
using MELVATIA.Infrastructure.Dtos;
using TPAC = MELVATIA.Infrastructure.Dtos.TPAC;
using MELVATIA.Web.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace MELVATIA.Web.Client.Common.Shared
{
    /// <summary>
    /// Builds its markup in code rather than Razor, so the fixed numeric sequence values below let
    /// Blazor's diff match frames between renders.
    /// </summary>
    public class ProjectSetupTPAC : ComponentBase
    {
        /// <summary>
        /// Changed in place by both ValueChanged callbacks, so the parent must supply a live
        /// instance.
        /// </summary>
        [Parameter, EditorRequired]
        public TPAC.ProjectDto Dto { get; set; } = default!;

        [Parameter]
        public TPAC.ProjectDto DtoOriginal { get; set; } = default!;
        [Parameter]
        public TPAC.TPACProjectListsDto ProjectLists { get; set; } = default!;

        /// <summary>
        /// Both radio groups sit inside one row/col-sm-6 wrapper, which the two final CloseElement
        /// calls close in reverse order of opening.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-sm-6");

            builder.OpenComponent<CreateEditRadioGroup<bool>>(4);
            builder.AddAttribute(5, "Property", PropertyReflections.GetTPACProjectDtoProperty("UseTPAC"));
            // For and ValueExpression name the same property, so the group can identify which
            // field it edits, for example for validation messages in an enclosing edit form.
            builder.AddAttribute(6, "For", (Expression<Func<bool>>)(() => Dto.UseTPAC));
            builder.AddAttribute(7, "Value", Dto.UseTPAC);
            // Writes into the Dto directly. Because the callback's receiver is this component, it
            // re-renders afterwards and the schedule group's Enabled value below picks up the new
            // choice.
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { Dto.UseTPAC = value; }));
            builder.AddAttribute(9, "ValueExpression", (Expression<Func<bool>>)(() => Dto.UseTPAC));
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.OpenElement(11, "div");
                childBuilder.AddAttribute(12, "class", "row");

                childBuilder.OpenElement(13, "div");
                childBuilder.AddAttribute(14, "class", "col-lg-6");
                childBuilder.OpenElement(15, "label");
                childBuilder.AddAttribute(16, "class", "form-check-label");
                // Each InputRadio carries only a fixed Value. The surrounding group supplies the
                // current selection and handles changes.
                childBuilder.OpenComponent<InputRadio<bool>>(17);
                childBuilder.AddAttribute(18, "Value", true);
                childBuilder.AddAttribute(19, "class", "form-check-input");
                childBuilder.CloseComponent();
                childBuilder.AddContent(20, " Yes ");
                childBuilder.CloseElement();
                childBuilder.CloseElement();

                childBuilder.OpenElement(22, "div");
                childBuilder.AddAttribute(23, "class", "col-lg-6");
                childBuilder.OpenElement(24, "label");
                childBuilder.AddAttribute(25, "class", "form-check-label");
                childBuilder.OpenComponent<InputRadio<bool>>(26);
                childBuilder.AddAttribute(27, "Value", false);
                childBuilder.AddAttribute(28, "class", "form-check-input");
                childBuilder.CloseComponent();
                childBuilder.AddContent(29, " No");
                childBuilder.CloseElement();
                childBuilder.CloseElement();

                childBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<CreateEditRadioGroup<int?>>(31);
            // Read at render time. After choosing No, the group renders disabled, but nothing here
            // clears a lookup id already stored in the Dto.
            builder.AddAttribute(32, "Enabled", Dto.UseTPAC);
            builder.AddAttribute(33, "Property", PropertyReflections.GetTPACProjectDtoProperty("SinglePointOfReviewScheduleTypeLookupId"));
            builder.AddAttribute(34, "For", (Expression<Func<int?>>)(() => Dto.SinglePointOfReviewScheduleTypeLookupId));
            builder.AddAttribute(35, "Value", Dto.SinglePointOfReviewScheduleTypeLookupId);
            builder.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => { Dto.SinglePointOfReviewScheduleTypeLookupId = value; }));
            builder.AddAttribute(37, "ValueExpression", (Expression<Func<int?>>)(() => Dto.SinglePointOfReviewScheduleTypeLookupId));
            builder.AddAttribute(38, "ChildContent", (RenderFragment)(childBuilder =>
            {
                // If ProjectLists or its ScheduleTypes is null, the group still renders, only with
                // no options.
                if (ProjectLists?.ScheduleTypes != null)
                {
                    foreach (var row in ProjectLists.ScheduleTypes)
                    {
                        // The same sequence numbers repeat on every pass of the loop, and each row
                        // becomes one fieldset wrapping a label and its radio.
                        childBuilder.OpenElement(39, "fieldset");
                        // A disabled fieldset blocks its radio, and the row also gets text-muted.
                        // For example, IsDisabled true yields class "text-muted", while false
                        // yields an empty class.
                        childBuilder.AddAttribute(40, "disabled", row.IsDisabled);
                        childBuilder.AddAttribute(41, "class", row.IsDisabled ? "text-muted" : "");
                        childBuilder.OpenElement(42, "div");
                        childBuilder.AddAttribute(43, "class", "mb-2");
                        childBuilder.OpenElement(44, "label");
                        childBuilder.AddAttribute(45, "class", "form-check-label");
                        childBuilder.OpenComponent<InputRadio<int>>(46);
                        childBuilder.AddAttribute(47, "Value", row.Value);
                        childBuilder.AddAttribute(48, "class", "form-check-input");
                        childBuilder.CloseComponent();
                        childBuilder.AddContent(49, " ");
                        childBuilder.AddContent(50, row.Text);
                        childBuilder.CloseElement();
                        // Description text appears only under disabled rows; enabled rows show
                        // just the radio and its label text.
                        if (row.IsDisabled)
                        {
                            childBuilder.OpenElement(51, "div");
                            childBuilder.OpenElement(52, "small");
                            childBuilder.AddContent(53, row.Description);
                            childBuilder.CloseElement();
                            childBuilder.CloseElement();
                        }
                        childBuilder.CloseElement();
                        childBuilder.CloseElement();
                    }
                }
            }));
            // Closes the schedule group component.
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
