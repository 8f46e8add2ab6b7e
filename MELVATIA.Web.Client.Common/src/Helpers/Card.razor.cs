/*
 * Bootstrap card with an optional header and a body that can be collapsed. The header appears when
 * AllowToggle is set or Title is non-empty. In both cases it shows the title, then a
 * ProjectIndicatorDecider fed from RecommendedFieldsComplete, ProjectId and ProjectActions, then
 * any HeaderContent. Body visibility lives in _showCardBody, which OnInitialized copies once from
 * ShowCardBody and Toggle flips when the clickable header is used.
 */
using MELVATIA.Infrastructure.Dtos.ProjectActions;
using MELVATIA.Web.Client.Common.ProjectIndicators;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.Generic;

namespace MELVATIA.Web.Client.Common.Helpers
{
    public class Card : ComponentBase
    {
        [Parameter] 
        public RenderFragment? HeaderContent { get; set; }
        [Parameter] 
        public RenderFragment? ChildContent { get; set; }
        [Parameter] 
        public bool AllowToggle { get; set; }
        [Parameter] 
        public string Title { get; set; } = "";
        /// <summary>
        /// Sets only the starting state. After initialization, changes from the parent are not
        /// copied into _showCardBody.
        /// </summary>
        [Parameter] 
        public bool ShowCardBody { get; set; } = true;

        [Parameter] 
        public string CardClass { get; set; } = "mb-2";

        [Parameter]
        public string CardHeaderClass { get; set; } = "";

        //used for project card, should be null for other cards which don't need the indicator
        [Parameter]
        public bool? RecommendedFieldsComplete { get; set; } = true; 

        /// <summary>
        /// Chevron icon for the toggle header: it points down while the body is open and right
        /// while it is collapsed.
        /// </summary>
        public string BtnClass
        {
            get
            {
                if (_showCardBody)
                {
                    return "fa-fw fa fa-chevron-down";
                }
                else
                {
                    return "fa-fw fa fa-chevron-right";
                }
            }
        }

        [Parameter]
        public List<ProjectActionDto>? ProjectActions { get; set; }

        [Parameter]
        public int ProjectId { get; set; }

        /// <summary>
        /// Current open or closed state, read by BtnClass and BuildRenderTree.
        /// </summary>
        public bool _showCardBody { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card bg-light " + CardClass);
            // Clickable header: the whole header div is the click target, marked role="button".
            // With AllowToggle on, the header renders even when Title is empty.
            if (AllowToggle)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "card-header " + CardHeaderClass);
                builder.AddAttribute(4, "role", "button");
                // Built through EventCallback.Factory with this component as the receiver, so
                // Blazor re-renders the card after Toggle runs and both the chevron and the body
                // update.
                builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Toggle));
                builder.OpenElement(6, "i");
                builder.AddAttribute(7, "class", BtnClass);
                // A non-breaking space keeps a gap between the icon and the title.
                builder.AddContent(8, "\u00A0");
                builder.CloseElement();
                builder.OpenElement(10, "b");
                builder.AddContent(11, Title);
                builder.CloseElement();
                builder.OpenComponent<ProjectIndicatorDecider>(13);
                builder.AddAttribute(14, "RecommendedFieldsComplete", RecommendedFieldsComplete);
                builder.AddAttribute(15, "ProjectId", ProjectId);
                builder.AddAttribute(16, "ProjectActions", ProjectActions);
                // Both header variants pass false here, while ProjectHeader passes true.
                builder.AddAttribute(17, "ShowProjectSuccess", false);
                builder.CloseComponent();
                builder.AddContent(19, HeaderContent);
                builder.CloseElement();
            }
            else if (!string.IsNullOrEmpty(Title))
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "card-header " + CardHeaderClass);
                builder.OpenElement(22, "b");
                builder.AddContent(23, Title);
                builder.CloseElement();
                builder.OpenComponent<ProjectIndicatorDecider>(25);
                builder.AddAttribute(26, "RecommendedFieldsComplete", RecommendedFieldsComplete);
                builder.AddAttribute(27, "ProjectId", ProjectId);
                builder.AddAttribute(28, "ProjectActions", ProjectActions);
                builder.AddAttribute(29, "ShowProjectSuccess", false);
                builder.CloseComponent();
                builder.AddContent(31, HeaderContent);
                builder.CloseElement();
            }
            // A collapsed card leaves the body element out of the render tree instead of hiding
            // it, so ChildContent is rebuilt each time the card reopens.
            if (_showCardBody)
            {
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "card-body");
                builder.AddContent(34, ChildContent);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            // Runs once. Later parameter updates go through SetParametersAsync without reaching
            // this copy, so the user's toggled state survives re-renders from the parent.
            _showCardBody = ShowCardBody;
        }

        /// <summary>
        /// Public, so a parent holding a component reference can also call it. A call from outside
        /// Blazor's event pipeline does not re-render the card by itself, so the change stays
        /// hidden until something else renders it.
        /// </summary>
        public void Toggle()
        {
            _showCardBody = !_showCardBody;
        }
    }
}
