/*
 * Code-behind for a string-valued color field. At initialization it keeps the starting value as
 * OldValue when none was passed and takes its name from PropertyInfo. It accepts any string from
 * the input unchanged.
 */
using System;
using MELVATIA.Web.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reflection;

namespace MELVATIA.Web.Client.Common.FormControls
{
    public partial class EditColor : InputBase<string>
    {
        [Parameter] public PropertyInfo PropertyInfo { get; set; }

        [Parameter] public string LabelTextOverride { get; set; }

        [Parameter] public string HelperText { get; set; }

        [Parameter] public bool ChangeTracking { get; set; } = true;

        [Parameter] public Expression<Func<string>> ValidationFor { get; set; }

        //optional override for label cell css
        [Parameter] public string LabelCss { get; set; } = "";

        [Parameter] public EventCallback Focusout { get; set; }

        [Parameter] public string OldValue { get; set; }

        private string _predicate;

        string nameSuffix = Guid.NewGuid().ToString("N");

        protected override void OnInitialized()
        {
            // A value passed by the parent takes precedence. Only a null OldValue falls back to
            // the bound value present at initialization.
            if(OldValue == null)
            {
                OldValue = Value;
            }

            _predicate = PropertyInfo.Name;
        }

        protected override void OnParametersSet()
        {
        }

        /// <summary>
        /// Parsing always succeeds and returns the text as given, including an empty string, so
        /// this method never adds a parse error.
        /// </summary>
        protected override bool TryParseValueFromString(string value, out string result, out string validationErrorMessage)
        {
            result = value;
            validationErrorMessage = null;
            return true;
        }
    }
}
