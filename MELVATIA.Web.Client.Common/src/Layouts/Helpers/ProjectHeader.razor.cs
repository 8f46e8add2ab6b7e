/*
 * Project summary banner built from the Dto of the cascading layout named "Layout": name with its
 * indicator, colored status, customer, dates, and proposal and project numbers. The component
 * holds no copy of the data. It reads Layout.Dto on every render and subscribes to the layout's
 * DtoUpdated event in OnInitialized, so it re-renders when the layout changes the DTO; Dispose
 * removes that handler. Layout is dereferenced without a null check, so the component must sit
 * inside that cascade.
 */
using MELVATIA.Common;
using MELVATIA.Web.Client.Common.ProjectIndicators;
using MELVATIA.Web.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace MELVATIA.Web.Client.Common.Layouts.Helpers
{
    public class ProjectHeader : ComponentBase, IDisposable
    {
        [CascadingParameter(Name = "Layout")]
        public MainLayoutSideBarNav? Layout { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Read fresh on each render. dto may be null before the layout has a value, and most
            // fields below then render empty.
            var dto = Layout!.Dto;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "header-container");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-8");
            builder.OpenElement(6, "h5");
            builder.OpenElement(7, "strong");
            builder.AddContent(8, dto?.Name);
            builder.CloseElement();
            // The indicator needs project data, so it is added only once a DTO exists.
            // ShowProjectSuccess is true here, unlike in the card headers.
            if (dto != null)
            {
                builder.OpenComponent<ProjectIndicatorDecider>(9);
                builder.AddAttribute(10, "RecommendedFieldsComplete", dto.RecommendedFieldsComplete);
                builder.AddAttribute(11, "ProjectId", dto.ProjectId);
                builder.AddAttribute(12, "ProjectActions", dto.ProjectActions);
                builder.AddAttribute(13, "ShowProjectSuccess", true);
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "col-4 text-end");
            builder.OpenElement(17, "h5");
            builder.OpenElement(18, "strong");
            builder.AddMarkupContent(19, "<span class=\"subdetail-text\">Status:</span>  ");
            builder.OpenElement(20, "span");
            // The status id is passed in string form to pick a text-color class. With no DTO the
            // attribute value is null, and Blazor then omits the attribute.
            builder.AddAttribute(21, "class", dto == null ? null : StringExtensions.GetStatusTextColor(dto.ProjectStatusTypeId.ToString()));
            // Readable status name from EnumExtensions.GetDisplayName; with no DTO the span is
            // empty.
            builder.AddContent(22, dto == null ? null : EnumExtensions.GetDisplayName(dto.ProjectStatusTypeId));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "row subdetail-text");

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "col-7");
            builder.OpenElement(28, "div");
            builder.AddContent(29, " Customer: ");
            // Only dto is null-checked here. Once a DTO exists, Customer is dereferenced directly,
            // so it must be set.
            builder.AddContent(30, dto?.Customer.Name);
            builder.CloseElement();
            builder.OpenElement(32, "div");
            builder.AddContent(33, dto?.ProjectDates);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "col-5 text-end");
            // Each number line appears only when its value has non-whitespace text, so a project
            // without a proposal shows only the project number.
            if (!string.IsNullOrWhiteSpace(dto?.PrimaryProposalNumber))
            {
                builder.OpenElement(37, "div");
                builder.AddContent(38, "Proposal # ");
                builder.AddContent(39, dto?.PrimaryProposalNumber);
                builder.CloseElement();
            }
            if (!string.IsNullOrWhiteSpace(dto?.ProjectNumber))
            {
                builder.OpenElement(40, "div");
                builder.AddContent(41, "Project # ");
                builder.AddContent(42, dto?.ProjectNumber);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();

            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            // Paired with the removal in Dispose; both use the same method so the handler can be
            // detached.
            Layout!.DtoUpdated += LayoutDtoUpdated;
        }
        /// <summary>
        /// Raised by the layout, outside this component's own event callbacks, so the component
        /// must ask for its own re-render.
        /// </summary>
        private void LayoutDtoUpdated()
        {
            StateHasChanged();
        }
        /// <summary>
        /// Explicit interface implementation that Blazor calls when the component leaves the tree.
        /// Removing the handler stops the layout from holding this instance and re-rendering it
        /// after disposal.
        /// </summary>
        void IDisposable.Dispose()
        {
            Layout!.DtoUpdated -= LayoutDtoUpdated;
        }

    }
}
