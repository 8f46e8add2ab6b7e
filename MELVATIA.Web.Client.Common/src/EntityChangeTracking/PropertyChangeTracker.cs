/*
 * Shows one recorded property change as "Name: old → new", with the old value struck through.
 * OnParametersSet runs before each render and turns From and To into doubles when they are JSON
 * numbers. BuildRenderTree then formats those numbers with a unit suffix taken from the property
 * name, or shows the raw values otherwise. Dto must be non-null, because it is dereferenced with
 * the null-forgiving operator.
 */
using System.Text.Json;
using MELVATIA.Common.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace MELVATIA.Web.Client.Common.EntityChangeTracking
{
    public class PropertyChangeTracker : ComponentBase
    {
        [Parameter]
        [EditorRequired]
        public MELVATIA.Common.SerializedObjects.PropertyChangeTracker? Dto { get; set; }

        [Parameter]
        public bool IsStylized { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Hides changes that are only rounding noise. For example, From 2.004 and To 2.0
            // differ by 0.004, so nothing at all is rendered.
            if (NumberDifferenceWithinTolerance())
                return;

            builder.AddContent(0, Dto!.Name);
            builder.AddMarkupContent(1, ": &nbsp;\n");

            // A null From leaves out the struck-through value and the arrow, so only the new value
            // is shown.
            if (Dto.From != null)
            {
                builder.OpenElement(2, "s");
                if (fromNumber.HasValue)
                {
                    builder.AddContent(3, fromNumber.Value.ToValueString());
                    builder.AddContent(4, AddSuffix());
                }
                else
                {
                    // Non-numeric values, such as JSON strings or other objects, are written
                    // through AddContent's object overload, which renders their text form.
                    builder.AddContent(5, Dto.From);
                }
                builder.CloseElement();
            }

            // The arrow appears only when both sides exist, so a change to or from null shows a
            // single value.
            if (Dto.From != null && Dto.To != null)
            {
                builder.AddMarkupContent(6, "\n        &nbsp;\n        <i class=\"fa-solid fa-arrow-right\"></i>\n        &nbsp;\n      ");
            }

            if (Dto.To != null)
            {
                if (toNumber.HasValue)
                {
                    builder.OpenElement(7, "span");
                    builder.AddContent(8, toNumber.Value.ToValueString());
                    builder.AddContent(9, AddSuffix());
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(10, "span");
                    builder.AddContent(11, Dto.To);
                    builder.CloseElement();
                }
            }
        }

        #region Numbers

        double? toNumber;
        double? fromNumber;

        protected override void OnParametersSet()
        {
            SetupNumbers();
        }

        void SetupNumbers()
        {
            // Resets both values first, so a number from an earlier Dto does not carry over when
            // the new value is not numeric.
            fromNumber = toNumber = null;
            // Only a JsonElement of kind Number counts as numeric. A quoted number such as "5"
            // stays textual and gets no suffix.
            if (Dto!.From is JsonElement jsonFrom && jsonFrom.ValueKind == JsonValueKind.Number)
                fromNumber = jsonFrom.GetDouble();

            if (Dto.To is JsonElement jsonTo && jsonTo.ValueKind == JsonValueKind.Number)
                toNumber = jsonTo.GetDouble();
        }

        private string AddSuffix()
        {
            // Checks run in order and are case-sensitive. A name containing both "Percent" and
            // "Hours" gets "%".
            if (Dto!.Name.Contains("Percent"))
                return "%";
            else if (Dto!.Name.Contains("Hours"))
                return " hrs";
            else
                return "";
        }

        private bool NumberDifferenceWithinTolerance()
        {
            // Returns false unless both sides parsed as numbers, so textual or missing values are
            // always displayed.
            return toNumber != null && fromNumber != null && Math.Abs((double)toNumber - (double)fromNumber) < .01;
        }

        #endregion

    }
}
