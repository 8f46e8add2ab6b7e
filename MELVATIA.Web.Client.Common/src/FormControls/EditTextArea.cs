/*
 * A string input control based on InputBase whose parsing accepts any text unchanged. When it
 * initializes, it captures a baseline OldValue from the current Value if the parent did not supply
 * one. It also reads the bound property's name from PropertyInfo, which must be supplied because
 * it is dereferenced without a check.
 */
using System.Linq.Expressions;
using System.Reflection;
using MELVATIA.Common.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace MELVATIA.Web.Client.Common.FormControls
{
    public partial class EditTextArea : InputBase<string>
    {
        [Parameter] public PropertyInfo? PropertyInfo { get; set; }

        [Parameter] public string? LabelTextOverride { get; set; }

        [Parameter]
        public Expression<Func<string>>? ValidationFor { get; set; }

        [Parameter] public string? OldValue { get; set; }

        [Parameter] public bool ChangeTracking { get; set; } = true;

        [Parameter] public string LabelCss { get; set; } = "";

        /// <summary>
        /// Holds the bound property's name, taken from PropertyInfo during initialization.
        /// </summary>
        string? _predicate;
        /// <summary>
        /// A random suffix is appended to ids so several instances on one page get distinct
        /// element names.
        /// </summary>
        string nameSuffix = Guid.NewGuid().ToString("N");

        /// <summary>
        /// OnInitialized runs once per instance, so the baseline OldValue stays fixed while the
        /// user edits Value afterwards.
        /// </summary>
        protected override void OnInitialized()
        {
            if (OldValue == null)
            {
                OldValue = Value;
            }
            // A missing PropertyInfo makes this line throw a NullReferenceException during
            // initialization.
            _predicate = PropertyInfo!.Name;
        }

        protected override void OnParametersSet()
        {
        }

        /// <summary>
        /// Parsing never fails. Any input, including null, becomes the value directly, and no
        /// validation message is produced.
        /// </summary>
        protected override bool TryParseValueFromString(string? value, out string? result, out string? validationErrorMessage)
        {
            result = value;
            validationErrorMessage = null;
            return true;
        }
    }
}
