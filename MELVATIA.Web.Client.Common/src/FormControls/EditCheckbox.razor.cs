/*
 * A Blazor checkbox bound to a bool form value, rendered as a div that holds the input and a
 * label, with an optional unsaved-changes marker inside the label. The baseline for that marker
 * comes from OldValue when one is supplied; otherwise it is the bound Value at initialization.
 * Each render passes the marker whether CurrentValue differs from that baseline. A click goes
 * through an onchange binder that assigns CurrentValue, which InputBase pushes back to the bound
 * value and edit context.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using MELVATIA.Web.Common;
using MELVATIA.Web.Client.Common.UnsavedChangesNotification;

namespace MELVATIA.Web.Client.Common.FormControls
{
    public class EditCheckbox : InputBase<bool>
    {
        [Parameter] public PropertyInfo PropertyInfo { get; set; }

        [Parameter] public string LabelTextOverride { get; set; }

        [Parameter] public bool IsDisabled { get; set; } = false;

        [Parameter] public bool ChangeTracking { get; set; } = true;

        [Parameter] public string DivCss { get; set; } = "mb-3";


        private bool? oldValue;

        /// <summary>
        /// Every non-null assignment moves the change baseline, including assignments after the
        /// first render. A null assignment leaves the baseline as it was.
        /// </summary>
        [Parameter]
        public bool? OldValue
        { 
            get => oldValue;
            set
            { 
                if(value.HasValue)
                {
                    originalValue = value.Value;
                }
                oldValue = value;
            }
        }
        

        private string _predicate;
        /// <summary>
        /// The baseline that CurrentValue is compared with when deciding whether to show the
        /// unsaved-changes marker.
        /// </summary>
        private bool originalValue;

        /// <summary>
        /// A random suffix keeps the id distinct between instances sharing a property name, so
        /// each label's "for" finds its own checkbox.
        /// </summary>
        string nameSuffix = Guid.NewGuid().ToString("N");

        protected override void OnInitialized()
        {
            // Parameters are set before OnInitialized, so a supplied OldValue has already set the
            // baseline here. Only when it is absent does the initial Value become the baseline.
            if(!OldValue.HasValue)
            {
                originalValue = Value;
            }

            // Without a PropertyInfo, a fresh GUID keeps the id prefix non-empty.
            _predicate = PropertyInfo?.Name ?? Guid.NewGuid().ToString();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // For example, "IsActive" followed by 32 hex digits.
            var inputId = _predicate + nameSuffix;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", DivCss + " form-check");

            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "type", "checkbox");
            builder.AddAttribute(4, "class", "form-check-input " + CssClass);
            builder.AddAttribute(5, "disabled", IsDisabled);
            builder.AddAttribute(6, "id", inputId);
            builder.AddAttribute(7, "checked", BindConverter.FormatValue(CurrentValue));
            // The binder converts the change event's value to bool, and CurrentValue is the
            // fallback value.
            builder.AddAttribute(8, "onchange", EventCallback.Factory.CreateBinder(this, newValue => CurrentValue = newValue, CurrentValue));
            // Tells the renderer that this onchange handler updates "checked", so the browser's
            // checkbox state and the render tree stay in step.
            builder.SetUpdatesAttributeName("checked");
            builder.CloseElement();

            builder.OpenElement(10, "label");
            builder.AddAttribute(11, "class", "form-check-label");
            builder.AddAttribute(12, "for", inputId);
            builder.AddContent(13, LabelTextOverride ?? PropertyReflections.GetLabelName(PropertyInfo));
            // The marker receives true while the box differs from its baseline. With
            // ChangeTracking off, nothing is rendered in its place.
            if (ChangeTracking)
            {
                builder.OpenComponent<InputUnsavedChangesNotifcation>(14);
                builder.AddAttribute(15, "Value", originalValue != CurrentValue);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        protected override bool TryParseValueFromString(string value, out bool result, [NotNullWhen(false)] out string validationErrorMessage)
        {
            throw new NotSupportedException($"This component does not parse string inputs. Bind to the '{nameof(CurrentValue)}' property, not '{nameof(CurrentValueAsString)}'.");
        }
    }
}
