/*
 * Renders four read-only label/value rows for an audit DTO: creation time, creator, update time
 * and updater. Each label's text comes from PropertyReflections.GetLabelName, looked up in the
 * shared AuditFieldsDto property list, so the wording follows whatever that helper derives from
 * the property. LayoutHorizontal switches between stacked rows and a two-column grid by changing
 * the three CSS helper values, which every row reads on each render. A null Dto still renders all
 * four labels but leaves every value empty.
 */
using MELVATIA.Infrastructure.Dtos;
using MELVATIA.Web.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Reflection;

namespace MELVATIA.Web.Client.Common.Helpers
{
    public class AuditFields : ComponentBase
    {
        [Parameter]
        [EditorRequired]
        public AuditFieldsDto? Dto { get; set; }

        [Parameter]
        public bool LayoutHorizontal { get; set; }

        /// <summary>
        /// Adds Bootstrap's "row" class in horizontal mode so the label and value divs below sit
        /// side by side; otherwise it is empty and they stack.
        /// </summary>
        private string GetRowCss => LayoutHorizontal ? "row" : "";

        /// <summary>
        /// "col-6" on both the label and the value splits the row in half, and text-end
        /// right-aligns the value.
        /// </summary>
        private string GetLabelCss => LayoutHorizontal ? "col-6 col-form-label" : "";

        private string GetValueDivCss => LayoutHorizontal ? "col-6 text-end" : "";

        /// <summary>
        /// The same shared reflection list is passed to every GetLabelName call below.
        /// </summary>
        private List<PropertyInfo> auditFieldsDtoProperties = PropertyReflections.AuditFieldsDtoProperties;

        /// <summary>
        /// Each row has the shape div &gt; label + div &gt; div.form-control-plaintext. Blazor's
        /// diff matches elements by sequence number, so keep the numbers constant for each position
        /// and increasing when you add rows.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mb-1 " + GetRowCss + " hover");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", GetLabelCss);
            builder.AddContent(4, PropertyReflections.GetLabelName(auditFieldsDtoProperties, "CreatedDateTime", false));
            builder.CloseElement();
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", GetValueDivCss);
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "form-control-plaintext");
            // Dates in the year 2000 or earlier, including an unset default value, stay blank.
            // When Dto is null the lifted comparison is false, so the cell is empty too.
            if (Dto?.CreatedDateTime.Year > 2000)
            {
                // Converted to the local time zone of the process running the component, then
                // formatted with the default current-culture ToString.
                builder.AddContent(10, Dto?.CreatedDateTime.ToLocalTime().DateTime.ToString());
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "mb-1 " + GetRowCss + " hover");
            builder.OpenElement(14, "label");
            builder.AddAttribute(15, "class", GetLabelCss);
            builder.AddContent(16, PropertyReflections.GetLabelName(auditFieldsDtoProperties, "CreatedByName", false));
            builder.CloseElement();
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", GetValueDivCss);
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "form-control-plaintext");
            // Shown as given; a null Dto or a null name leaves the cell empty.
            builder.AddContent(22, Dto?.CreatedByName);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "mb-1 " + GetRowCss + " hover");
            builder.OpenElement(26, "label");
            builder.AddAttribute(27, "class", GetLabelCss);
            builder.AddContent(28, PropertyReflections.GetLabelName(auditFieldsDtoProperties, "UpdatedDateTime", false));
            builder.CloseElement();
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", GetValueDivCss);
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "form-control-plaintext");
            // Uses the same year-2000 cutoff as the created date, so a default timestamp (for
            // example a record that was never updated) shows an empty cell.
            if (Dto?.UpdatedDateTime.Year > 2000)
            {
                builder.AddContent(34, Dto?.UpdatedDateTime.ToLocalTime().DateTime.ToString());
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "mb-1 " + GetRowCss + " hover");
            builder.OpenElement(38, "label");
            builder.AddAttribute(39, "class", GetLabelCss);
            builder.AddContent(40, PropertyReflections.GetLabelName(auditFieldsDtoProperties, "UpdatedByName", false));
            builder.CloseElement();
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", GetValueDivCss);
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "form-control-plaintext");
            builder.AddContent(46, Dto?.UpdatedByName);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
