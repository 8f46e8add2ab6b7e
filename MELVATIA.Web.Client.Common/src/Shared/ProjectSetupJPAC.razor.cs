/*
 * Edits the JPAC settings of a ProjectDto, laid out in two half-width columns. The controls are a
 * Yes/No choice for UseJPAC, a first update date, weekday checkboxes for the update cycle and a
 * grace period number. Each control writes its new value directly into Dto or Dto.Data through a
 * ValueChanged callback. UseJPAC decides, on every render, whether the other fields are marked
 * required. OnInitialized runs before the first render and fixes whether the first update date can
 * still be edited.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using Blazored.Modal;
using Blazored.Modal.Services;
using Blazored.Toast.Services;
using MELVATIA.Infrastructure.Dtos.JPAC;
using MELVATIA.Model.JPAC.SerializedObjects;
using MELVATIA.Web.Client.Common.FormControls;
using MELVATIA.Web.Client.Common.Helpers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using MELVATIA.Web.Common;
using Microsoft.JSInterop;

namespace MELVATIA.Web.Client.Common.Shared;

public class ProjectSetupJPAC : ComponentBase
{
    /// <summary>
    /// True when the stored first update date was before today at initialization; set once and not
    /// recomputed if parameters change later.
    /// </summary>
    private bool lockFirstUpdateDate;

    /// <summary>
    /// Dto.Data must be non-null, because rendering reads Data.UpdateCycle and Data.GracePeriod
    /// without checks.
    /// </summary>
    [Parameter, EditorRequired]
    public ProjectDto Dto { get; set; }

    [Parameter]
    public ProjectDto DtoOriginal { get; set; }

    protected override void OnInitialized()
    {
        // A null FirstUpdateDate compares as false and stays editable; yesterday's date locks the
        // field, while today's date does not.
        lockFirstUpdateDate = Dto.FirstUpdateDate < DateTime.Today;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-sm-6");

        // The group binds Dto.UseJPAC, and the two radios inside it supply the true and false
        // choices.
        builder.OpenComponent<EditRadioGroup<bool>>(4);
        builder.AddAttribute(5, "PropertyInfo", PropertyReflections.GetJPACProjectDtoProperty("UseJPAC"));
        builder.AddAttribute(6, "For", (Expression<Func<bool>>)(() => Dto.UseJPAC));
        builder.AddAttribute(7, "Value", Dto.UseJPAC);
        builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Dto.UseJPAC = value));
        builder.AddAttribute(9, "ValueExpression", (Expression<Func<bool>>)(() => Dto.UseJPAC));
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(radioBuilder =>
        {
            radioBuilder.OpenElement(11, "div");
            radioBuilder.AddAttribute(12, "class", "row");

            radioBuilder.OpenElement(13, "div");
            radioBuilder.AddAttribute(14, "class", "col-lg-6");
            radioBuilder.OpenElement(15, "label");
            radioBuilder.AddAttribute(16, "class", "form-check-label");
            radioBuilder.OpenComponent<InputRadio<bool>>(17);
            // Fixed value this radio stands for; the No radio below carries false.
            radioBuilder.AddAttribute(18, "Value", true);
            radioBuilder.AddAttribute(19, "class", "form-check-input");
            radioBuilder.CloseComponent();
            radioBuilder.AddContent(20, " Yes ");
            radioBuilder.CloseElement();
            radioBuilder.CloseElement();

            radioBuilder.OpenElement(22, "div");
            radioBuilder.AddAttribute(23, "class", "col-lg-6");
            radioBuilder.OpenElement(24, "label");
            radioBuilder.AddAttribute(25, "class", "form-check-label");
            radioBuilder.OpenComponent<InputRadio<bool>>(26);
            radioBuilder.AddAttribute(27, "Value", false);
            radioBuilder.AddAttribute(28, "class", "form-check-input");
            radioBuilder.CloseComponent();
            radioBuilder.AddContent(29, " No");
            radioBuilder.CloseElement();
            radioBuilder.CloseElement();

            radioBuilder.CloseElement();
        }));
        builder.CloseComponent();

        // A disabled fieldset disables every form control inside it, so the date picker cannot be
        // changed once locked; when the flag is false Blazor omits the attribute.
        builder.OpenElement(31, "fieldset");
        builder.AddAttribute(32, "disabled", lockFirstUpdateDate);
        builder.OpenComponent<EditDate<DateTime?>>(33);
        // Today's date in yyyy-MM-dd form, the format HTML date inputs use for their values and
        // bounds.
        builder.AddAttribute(34, "Min", DateTime.Today.ToString("yyyy-MM-dd"));
        builder.AddAttribute(35, "PropertyInfo", PropertyReflections.GetJPACProjectDtoProperty("FirstUpdateDate"));
        builder.AddAttribute(36, "For", (Expression<Func<DateTime?>>)(() => Dto.FirstUpdateDate));
        // Required only while UseJPAC is true; because this is read on each render, toggling the
        // radio changes it on the next render.
        builder.AddAttribute(37, "IsRequired", Dto.UseJPAC);
        // Help text appears only when the date is locked; otherwise an empty string is passed.
        builder.AddAttribute(38, "HelpText", lockFirstUpdateDate ? "First Update Date passed, it is now locked." : "");
        builder.AddAttribute(39, "Value", Dto.FirstUpdateDate);
        builder.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => Dto.FirstUpdateDate = value));
        builder.AddAttribute(41, "ValueExpression", (Expression<Func<DateTime?>>)(() => Dto.FirstUpdateDate));
        builder.CloseComponent();
        builder.CloseElement();

        // Ends the left column.
        builder.CloseElement();

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "col-sm-6");

        builder.OpenComponent<EditGeneric<List<UpdateCycleData>>>(45);
        builder.AddAttribute(46, "PropertyInfo", PropertyReflections.GetJPACProjectDtoProperty("UpdateCycle"));
        builder.AddAttribute(47, "ShowLabel", true);
        builder.AddAttribute(48, "For", (Expression<Func<List<UpdateCycleData>>>)(() => Dto.Data.UpdateCycle));
        builder.AddAttribute(49, "IsRequired", Dto.UseJPAC);
        builder.AddAttribute(50, "ChildContent", (RenderFragment)(cycleBuilder =>
        {
            cycleBuilder.OpenElement(51, "div");
            // One checkbox per stored entry, so the days shown and their order come from
            // Dto.Data.UpdateCycle rather than a fixed week.
            foreach (UpdateCycleData item in Dto.Data.UpdateCycle)
            {
                cycleBuilder.OpenComponent<EditCheckbox>(52);
                cycleBuilder.AddAttribute(53, "DivCss", "form-check-inline");
                // DayOfWeek counts from Sunday as 0, matching the index order of
                // AbbreviatedDayNames, so Monday gives index 1 and the current culture's short
                // name for Monday.
                cycleBuilder.AddAttribute(54, "LabelTextOverride", DateTimeFormatInfo.CurrentInfo.AbbreviatedDayNames[(int)item.DayOfWeek]);
                cycleBuilder.AddAttribute(55, "Value", item.Value);
                // The lambda captures this iteration's item, because foreach gives a fresh
                // variable each time, so every checkbox updates its own entry.
                cycleBuilder.AddAttribute(56, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => item.Value = value));
                cycleBuilder.AddAttribute(57, "ValueExpression", (Expression<Func<bool>>)(() => item.Value));
                cycleBuilder.CloseComponent();
            }
            cycleBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<EditNumber<int?>>(59);
        builder.AddAttribute(60, "PropertyInfo", PropertyReflections.GetJPACProjectDtoProperty("GracePeriod"));
        builder.AddAttribute(61, "For", (Expression<Func<int?>>)(() => Dto.Data.GracePeriod));
        // Like the other JPAC fields, the grace period is required only while UseJPAC is true.
        builder.AddAttribute(62, "IsRequired", Dto.UseJPAC);
        builder.AddAttribute(63, "Value", Dto.Data.GracePeriod);
        builder.AddAttribute(64, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => Dto.Data.GracePeriod = value));
        builder.AddAttribute(65, "ValueExpression", (Expression<Func<int?>>)(() => Dto.Data.GracePeriod));
        builder.CloseComponent();

        // Ends the right column.
        builder.CloseElement();

        // Ends the outer row.
        builder.CloseElement();
    }
}
