/*
 * Backs a form component that edits a string and shares EditSelect's label, change-tracking and id
 * parameters. OnInitialized sets the baseline for change tracking and the id prefix, which is the
 * property name or a fresh GUID. Parsing passes any text through unchanged, so validation never
 * fails at the parsing stage.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace MELVATIA.Web.Client.Common.FormControls;

public partial class EditText : InputBase<string>
{
    private string _predicate;
    /// <summary>
    /// A random suffix keeps element ids distinct when several controls use the same property name.
    /// </summary>
    private string nameSuffix = Guid.NewGuid().ToString("N");

    [Parameter]
    public PropertyInfo PropertyInfo { get; set; }

    [Parameter]
    public string LabelTextOverride { get; set; }

    [Parameter]
    public bool IsRequired { get; set; }

    [Parameter]
    public Expression<Func<string>> ValidationFor { get; set; }

    [Parameter]
    public bool HideLabel { get; set; }

    [Parameter]
    public bool ChangeTracking { get; set; } = true;

    [Parameter]
    public string LabelCss { get; set; } = "";

    [Parameter]
    public string LabelTitle { get; set; } = "";
    [Parameter]
    public EventCallback Focusout { get; set; }

    [Parameter]
    public string OldValue { get; set; }

    protected override void OnInitialized()
    {
        // A null OldValue counts as unset, so an explicitly passed null is replaced by the initial
        // Value.
        if (OldValue is null)
        {
            OldValue = Value;
        }

        _predicate = PropertyInfo?.Name ?? Guid.NewGuid().ToString();
    }

    protected override void OnParametersSet()
    {

    }

    protected override bool TryParseValueFromString(string value, out string result, out string validationErrorMessage)
    {
        // Text needs no conversion, so every input, including empty, is accepted as is.
        result = value;
        validationErrorMessage = null;
        return true;
    }
}
