/*
 * Renders a Bootstrap-styled select inside an edit form for a value of type T. Around the select
 * it adds a label, an optional unsaved-changes marker, optional helper text and an optional
 * validation message. OnInitialized fixes the baseline value and the id prefix before the first
 * render, and BuildRenderTree uses both. Each change from the browser flows through
 * CurrentValueAsString into TryParseValueFromString, which turns the option string back into T for
 * string, byte, int, float, Guid and enum types, with int, float and enums also accepted as
 * nullable.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using MELVATIA.Web.Common;
using MELVATIA.Web.Client.Common.Helpers;
using MELVATIA.Web.Client.Common.UnsavedChangesNotification;


namespace MELVATIA.Web.Client.Common.FormControls;

public class EditSelect<T> : InputBase<T>
{
    /// <summary>
    /// Baseline for change tracking. oldValueAssigned records whether the parent set OldValue at
    /// all, so a deliberately passed null or default is not replaced by Value in OnInitialized.
    /// </summary>
    private T oldValue;
    private bool oldValueAssigned;
    /// <summary>
    /// Id prefix: the bound property's name, or a fresh GUID when PropertyInfo is null; it is set
    /// once in OnInitialized.
    /// </summary>
    private string _predicate;

    [Parameter]
    public PropertyInfo PropertyInfo { get; set; }

    [Parameter]
    public string LabelTextOverride { get; set; }

    [Parameter]
    public bool IsRequired { get; set; }

    [Parameter]
    public bool IsDisabled { get; set; }

    [Parameter]
    public string HelperText { get; set; }

    [Parameter]
    public Expression<Func<T>> ValidationFor { get; set; }

    [Parameter]
    public bool ChangeTracking { get; set; } = true;

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public string LabelCss { get; set; } = "";

    [Parameter]
    public string DivContainerCss { get; set; } = "mb-3";

    /// <summary>
    /// A random suffix keeps element ids distinct when several controls share a property name.
    /// </summary>
    private string nameSuffix = Guid.NewGuid().ToString("N");

    [Parameter]
    public T OldValue
    {
        get => oldValue;
        set
        {
            oldValueAssigned = true;
            oldValue = value;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The label's for attribute and the select's id share this value, so clicking the label
        // focuses the select.
        var controlId = _predicate + nameSuffix;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", DivContainerCss);

        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "for", controlId);
        builder.AddAttribute(4, "class", LabelCss);

        builder.OpenComponent<DefaultLabel>(5);
        // Explicit label text takes precedence; otherwise the label comes from the property's
        // reflected metadata.
        builder.AddAttribute(6, "Name", LabelTextOverride ?? PropertyReflections.GetLabelName(PropertyInfo));
        // The required marker shows if either the property metadata or the IsRequired parameter
        // asks for it.
        builder.AddAttribute(7, "IsRequired", PropertyReflections.IsRequired(PropertyInfo) || IsRequired);
        builder.CloseComponent();

        if (ChangeTracking)
        {
            builder.OpenComponent<InputUnsavedChangesNotifcation>(8);
            // The marker is on while the current value differs from the baseline; object.Equals
            // treats null on both sides as unchanged.
            builder.AddAttribute(9, "Value", !Equals(OldValue, CurrentValue));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.AddMarkupContent(10, "\n  ");

        builder.OpenElement(11, "select");
        builder.AddAttribute(12, "id", controlId);
        builder.AddAttribute(13, "type", "text");
        builder.AddAttribute(14, "class", "form-select " + CssClass);
        // Blazor omits a false boolean attribute, so the select is disabled only when IsDisabled
        // is true.
        builder.AddAttribute(15, "disabled", IsDisabled);
        builder.AddAttribute(16, "value", BindConverter.FormatValue(CurrentValueAsString, culture: null));
        // Choosing an option writes that option's value string into CurrentValueAsString, which
        // InputBase parses via TryParseValueFromString before updating Value and notifying the
        // edit context.
        builder.AddAttribute(17, "onchange", EventCallback.Factory.CreateBinder(this, selected => CurrentValueAsString = selected, CurrentValueAsString, culture: null));
        // Declares value as the attribute this onchange binding updates, so the renderer keeps the
        // browser's current selection in step with the rendered value.
        builder.SetUpdatesAttributeName("value");
        builder.AddContent(18, ChildContent);
        builder.CloseElement();

        if (!string.IsNullOrWhiteSpace(HelperText))
        {
            builder.OpenElement(19, "small");
            builder.AddAttribute(20, "class", "form-text text-muted");
            builder.AddContent(21, HelperText);
            builder.CloseElement();
        }

        if (ValidationFor != null)
        {
            builder.OpenComponent<ValidationMessage<T>>(22);
            builder.AddAttribute(23, "For", ValidationFor);
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // The baseline is seeded from the first Value only when the parent never set OldValue;
        // later Value changes leave it alone.
        if (!oldValueAssigned)
        {
            OldValue = Value;
        }

        _predicate = PropertyInfo?.Name ?? Guid.NewGuid().ToString();
    }

    protected override void OnParametersSet()
    {

    }

    protected override bool TryParseValueFromString(string value, out T result, out string validationErrorMessage)
    {
        var type = typeof(T);
        // This is non-null only for Nullable<> types, and it is used below to parse nullable
        // enums.
        var underlyingType = Nullable.GetUnderlyingType(type);

        // Every supported branch reports success. For byte, numbers and Guid the TryParse result
        // is not checked, so text that does not parse, such as an empty option value, yields 0 or
        // Guid.Empty.
        if (type == typeof(string))
        {
            result = (T)(object)value;
            validationErrorMessage = null;
            return true;
        }
        else if (type == typeof(byte))
        {
            byte.TryParse(value, out var val);
            result = (T)(object)val;
            validationErrorMessage = null;
            return true;
        }
        else if (type == typeof(int) || type == typeof(int?))
        {
            int.TryParse(value, out var val);
            result = (T)(object)val;
            validationErrorMessage = null;
            return true;
        }
        else if (type == typeof(float) || type == typeof(float?))
        {
            float.TryParse(value, out var val);
            result = (T)(object)val;
            validationErrorMessage = null;
            return true;
        }
        else if (type == typeof(Guid))
        {
            Guid.TryParse(value, out var val);
            result = (T)(object)val;
            validationErrorMessage = null;
            return true;
        }
        else if (type.IsEnum || (underlyingType != null && underlyingType.IsEnum))
        {
            try
            {
                // Nullable enums are parsed against their underlying enum type, because Enum.Parse
                // needs an enum type.
                if (underlyingType != null && underlyingType.IsEnum)
                    result = (T)Enum.Parse(underlyingType, value);
                else
                    result = (T)Enum.Parse(type, value);

                validationErrorMessage = null;
                return true;
            }
            catch (ArgumentException)
            {
                // Unknown names and null or empty input land here, since ArgumentNullException
                // derives from ArgumentException. The result is null for a nullable enum and 0 for
                // a plain enum.
                result = default(T);
                validationErrorMessage = null;
                return true;
            }
        }
        else
        {
            // Any other T throws on the first parse, that is, on the first change coming from the
            // browser.
            throw new InvalidOperationException($"{GetType()} does not support the type '{type}'.");
        }
    }
}
