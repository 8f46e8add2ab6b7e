/*
 * Renders one project as a dashboard card, writing the render tree in code rather than markup. The
 * project's status decides what is shown. Active and Awarded projects show actual figures and
 * every other status shows bid and estimate figures. Only Active projects get a progress donut and
 * to-date totals. OnInitialized reads the core address used for the project link, OnParametersSet
 * rebuilds the donut data, and BuildRenderTree lays out columns through AddColumn and AddDataItem.
 * A toggle button flips showMore, which adds a second row of details on the next render.
 */
using MELVATIA.Common;
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos.Charts;
using MELVATIA.Infrastructure.Dtos.Projects;
using MELVATIA.Web.Client.Common.Cards.Helpers;
using MELVATIA.Web.Client.Common.Charts;
using MELVATIA.Web.Client.Common.Helpers;
using MELVATIA.Web.Client.Common.ProjectIndicators;
using MELVATIA.Web.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Reflection;
using Microsoft.Extensions.Configuration;

namespace MELVATIA.Web.Client.Common.Cards;

public class ProjectCard : ComponentBase
{
    /// <summary>
    /// Required source of every value and of the status that picks which fields appear.
    /// </summary>
    [Parameter,EditorRequired] public ProjectDashboardDto Dto { get; set; }
    
    /// <summary>
    /// Property metadata for the dashboard DTO, searched by property name in GetLabel to produce
    /// each field's display label.
    /// </summary>
    [Parameter,EditorRequired] public List<PropertyInfo> DtoProperties { get; set; }
    
    [Inject] private IConfiguration configuration {get;set;}

    private List<DonutChartDto> chartData;
    private string coreUri;
    private bool showMore;

    /// <summary>
    /// Statuses that count as awarded, so their cards show actual rather than estimated figures;
    /// ShowAwardedActive checks membership here.
    /// </summary>
    private List<ProjectStatusTypeEnum> activeAndAwarded = new()
    {
        ProjectStatusTypeEnum.Active,
        ProjectStatusTypeEnum.Awarded
    };

    /// <summary>
    /// Read once per component instance; MELVATIAUriBuilder.ForProject combines it with the project
    /// Id for the name link.
    /// </summary>
    protected override void OnInitialized() =>
        coreUri = configuration.GetValue<string>("CoreUri");

    /// <summary>
    /// Runs on every parameter change, so the donut follows a new Dto; chartData is only read under
    /// the same ShowActive condition.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (ShowActive())
        {
            // A null Completion becomes 0. Example: 72.6 rounds to 73, giving a "done" slice of 73
            // and a "not done" slice of 27.
            int completeness = (int)Math.Round(Dto.Completion.GetValueOrDefault());
            chartData = new List<DonutChartDto>()
            {
                new() { Category = "done", Value = completeness },
            };

            // At exactly 100 the chart holds only the "done" slice. A value above 100 also gets no
            // "not done" slice, so no negative remainder is added.
            if (completeness < 100)
                chartData.Add(new DonutChartDto { Category = "not done", Value = 100 - completeness });
        }
    }

    /// <summary>
    /// Sequence numbers are fixed per call site so Blazor's diff can match frames between renders.
    /// Each block keeps its own range: 0–17 here, 20–80 for the main columns and 100–117 for the
    /// detail row.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // The left border colour comes from the status name, so cards in different statuses are
        // visually distinct.
        builder.AddAttribute(1, "class", "card shadow-sm card-rounded-corners card-border-left mb-1 " + StringExtensions.GetProjectStatusBorderColor(Dto.ProjectStatusTypeId.ToString()));
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card-body");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "row");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "col-auto");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "float-end float-sm-none mb-2 text-center");
        builder.OpenComponent<ProjectActionIndicator>(10);
        builder.AddAttribute(11, "ProjectActions", Dto.ProjectActions);
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(12, "button");
        builder.AddAttribute(13, "type", "button");
        builder.AddAttribute(14, "class", "btn btn-sm btn-outline-info");
        // Creating the callback with this as receiver makes the component re-render after the
        // click, which redraws the chevron and the detail row.
        builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, showMoreToggle));
        builder.OpenElement(16, "i");
        builder.AddAttribute(17, "class", "fa-solid fa-fw fa-angle-" + (showMore ? "down" : "right"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The lambda is a separate RenderFragment, so its sequence numbers restart at 0. The outer
        // start values leave a gap of ten because AddColumn uses four consecutive numbers from its
        // start.
        AddColumn(builder, 20, "col-12 col-sm-6 col-md-3", b =>
        {
            b.OpenElement(0, "a");
            b.AddAttribute(1, "href", MELVATIAUriBuilder.ForProject(coreUri, Dto.Id));
            b.AddAttribute(2, "title", Dto.Name);
            b.AddAttribute(3, "class", "btn btn-sm btn-link text-start px-0 " + StringExtensions.GetStatusTextColor(Dto.ProjectStatusTypeId.ToString()) + " project-card-truncate-text-button");
            b.OpenElement(4, "h5");
            b.AddAttribute(5, "class", "mb-0 project-card-truncate-text-text");
            b.OpenComponent<EditIcon>(6);
            b.CloseComponent();
            b.AddMarkupContent(7, " ");
            b.OpenElement(8, "strong");
            b.AddContent(9, Dto.Name);
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();

            b.OpenElement(10, "div");
            b.AddContent(11, "Proposal #: ");
            b.AddContent(12, Dto.ProposalNumber);
            b.CloseElement();
            b.OpenElement(13, "div");
            b.AddContent(14, "Project #: ");
            b.AddContent(15, Dto.ProjectNumber);
            b.CloseElement();
            b.OpenElement(16, "div");
            b.AddContent(17, Dto.CustomerName);
            b.CloseElement();
        });

        // The ChartId includes the project Id so each card's donut gets its own element id.
        if (ShowActive())
        {
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "col-6 col-sm-auto");
            builder.OpenComponent<ProgressDonut>(32);
            builder.AddAttribute(33, "ChartId", $"progressDonut{Dto.Id}");
            builder.AddAttribute(34, "Data", chartData);
            builder.CloseComponent();
            builder.CloseElement();
        }

        AddColumn(builder, 40, "col-6 col-sm-4 col-md-auto", b =>
        {
            AddDataItem(b, 0, GetLabel("LeadProjectManagerName"), Dto.LeadProjectManagerName);
            // The two branches use different sequence numbers, stepped by 4 to match AddDataItem's
            // span. The diff therefore treats them as different frames when the status changes,
            // and the generic item type can differ between branches.
            if (ShowAwardedActive())
                AddDataItem(b, 4, GetLabel("StartDate"), Dto.StartDate);
            else
                AddDataItem(b, 8, GetLabel("ExpectedStartDate"), Dto.ExpectedStartDate);
        });

        AddColumn(builder, 50, "col-6 col-sm-4 col-md-auto", b =>
        {
            if (ShowAwardedActive())
            {
                AddDataItem(b, 0, GetLabel("ContractValue"), Dto.ContractValue, "{0:C0}");
                AddDataItem(b, 4, GetLabel("EndDate"), Dto.EndDate);
            }
            else
            {
                AddDataItem(b, 8, GetLabel("BidValue"), Dto.BidValue, "{0:C0}");
                AddDataItem(b, 12, GetLabel("ExpectedEndDate"), Dto.ExpectedEndDate);
            }
        });

        AddColumn(builder, 60, "col-6 col-sm-4 col-md-auto", b =>
        {
            if (ShowAwardedActive())
                AddDataItem(b, 0, GetLabel("TotalCost"), Dto.TotalCost, "{0:C0}");
            else
                AddDataItem(b, 4, GetLabel("EstimatedCost"), Dto.EstimatedCost, "{0:C0}");

            // Active projects show to-date totals in this second slot, while other statuses show a
            // planning field instead.
            if (ShowActive())
                AddDataItem(b, 8, GetLabel("TotalCostToDate"), Dto.TotalCostToDate, "{0:C0}");
            else
                AddDataItem(b, 12, GetLabel("LeadEstimatorName"), Dto.LeadEstimatorName);
        });

        AddColumn(builder, 70, "col-6 col-sm-4 col-md-auto", b =>
        {
            if (ShowAwardedActive())
                AddDataItem(b, 0, GetLabel("LaborHours"), Dto.LaborHours, "{0:N0} hours");
            else
                AddDataItem(b, 4, GetLabel("EstimatedLaborHours"), Dto.EstimatedLaborHours, "{0:N0} hours");

            if (ShowActive())
                AddDataItem(b, 8, GetLabel("TotalLaborHoursToDate"), Dto.TotalLaborHoursToDate, "{0:N0} hours");
            else
                AddDataItem(b, 12, GetLabel("BidDueDate"), Dto.BidDueDate);
        });

        AddColumn(builder, 80, "col-6 col-sm-4 col-md-auto", b =>
        {
            if (ShowAwardedActive())
                AddDataItem(b, 0, GetLabel("CompositeRate"), Dto.CompositeRate, "{0:C2}");
            else
                AddDataItem(b, 4, GetLabel("EstimatedCompositeRate"), Dto.EstimatedCompositeRate, "{0:C2}");

            if (ShowActive())
                AddDataItem(b, 8, GetLabel("CurrentCompositeRate"), Dto.CurrentCompositeRate, "{0:C0}");
            else
                AddDataItem(b, 12, GetLabel("AwardedDate"), Dto.AwardedDate);
        });

        // Closes the main row opened at the top of the card body.
        builder.CloseElement();

        // The detail row renders only after the toggle button has set showMore.
        if (showMore)
        {
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "row");

            AddColumn(builder, 102, "col-12 col-sm-3", b =>
            {
                AddDataItem(b, 0, GetAuditFieldLabel("CreatedDate"), Dto.AuditFields.CreatedDate);
                AddDataItem(b, 4, GetAuditFieldLabel("CreatedByName"), Dto.AuditFields.CreatedByName);
                AddDataItem(b, 8, GetLabel("Description"), Dto.Description);
                if (ShowAwardedActive())
                {
                    // This branch is reached for Awarded projects, which still show their
                    // bid-stage dates beside the award date.
                    if (!ShowActive())
                    {
                        AddDataItem(b, 12, GetLabel("ExpectedStartDate"), Dto.ExpectedStartDate);
                        AddDataItem(b, 16, GetLabel("ExpectedEndDate"), Dto.ExpectedEndDate);
                        AddDataItem(b, 20, GetLabel("BidDueDate"), Dto.BidDueDate);
                    }
                    AddDataItem(b, 24, GetLabel("AwardedDate"), Dto.AwardedDate);
                }
                else
                {
                    // Statuses other than Active and Awarded show planned start and end dates
                    // here.
                    AddDataItem(b, 28, GetLabel("StartDate"), Dto.StartDate);
                    AddDataItem(b, 32, GetLabel("EndDate"), Dto.EndDate);
                }
            });

            AddColumn(builder, 106, "col-12 col-sm-auto col-md-3", b =>
            {
                // For Active projects this column is still rendered but left empty, which keeps
                // the column layout of the row.
                if (!ShowActive())
                {
                    AddDataItem(b, 0, GetLabel("BidValue"), Dto.BidValue, "{0:C0}");
                    AddDataItem(b, 4, GetLabel("ContractValue"), Dto.ContractValue, "{0:C0}");
                    AddDataItem(b, 8, GetLabel("TotalCostToDate"), Dto.TotalCostToDate, "{0:C0}");
                    AddDataItem(b, 12, GetLabel("TotalLaborHoursToDate"), Dto.TotalLaborHoursToDate, "{0:N0} hours");
                    AddDataItem(b, 16, GetLabel("CurrentCompositeRate"), Dto.CurrentCompositeRate, "{0:C0}");
                }
            });

            AddColumn(builder, 110, "col-12 col-sm-auto col-md-3", b =>
            {
                AddDataItem(b, 0, GetLabel("LeadEstimatorName"), Dto.LeadEstimatorName);
                AddDataItem(b, 4, GetLabel("ProjectManagerNames"), Dto.ProjectManagerNames);
                AddDataItem(b, 8, GetLabel("ProjectCoordinatorNames"), Dto.ProjectCoordinatorNames);
            });

            AddColumn(builder, 114, "col-12 col-sm-auto col-md-3", b =>
            {
                AddDataItem(b, 0, GetLabel("EstimatorNames"), Dto.EstimatorNames);
                AddDataItem(b, 4, GetLabel("FieldLeaderNames"), Dto.FieldLeaderNames);
            });

            builder.CloseElement();
        }

        // Closes the card-body and then the outer card div.
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// This state lives only in the component instance, so it resets whenever a new instance is
    /// created.
    /// </summary>
    private void showMoreToggle() => showMore = !showMore;

    #region helpers

    /// <summary>
    /// True for both Active and Awarded.
    /// </summary>
    private bool ShowAwardedActive() => activeAndAwarded.Contains(Dto.ProjectStatusTypeId);

    /// <summary>
    /// True only for Active, a subset of ShowAwardedActive.
    /// </summary>
    private bool ShowActive() => Dto.ProjectStatusTypeId == ProjectStatusTypeEnum.Active;

    private string GetLabel(string propertyName) =>
        PropertyReflections.GetLabelName(DtoProperties, propertyName, false);

    /// <summary>
    /// Audit fields live on a nested DTO, so their labels come from that DTO's property list
    /// instead of DtoProperties.
    /// </summary>
    private string GetAuditFieldLabel(string propertyName) =>
        PropertyReflections.GetLabelName(PropertyReflections.AuditFieldsDtoProperties, propertyName, false);

    /// <summary>
    /// Wraps the fragment in a div with the given classes and passes it to ProjectCardColumn as
    /// ChildContent. Uses sequence through sequence+3.
    /// </summary>
    private static void AddColumn(RenderTreeBuilder builder, int sequence, string cssClass, RenderFragment content)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", cssClass);
        builder.OpenComponent<ProjectCardColumn>(sequence + 2);
        builder.AddAttribute(sequence + 3, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders one label/value pair through ProjectCardDataItem typed to the value. Uses sequence
    /// through sequence+3, so callers step by 4.
    /// </summary>
    private static void AddDataItem<T>(RenderTreeBuilder builder, int sequence, string label, T value, string format = null)
    {
        builder.OpenComponent<ProjectCardDataItem<T>>(sequence);
        builder.AddAttribute(sequence + 1, "Label", label);
        builder.AddAttribute(sequence + 2, "Value", value);
        // Format is passed only when given, so ProjectCardDataItem keeps its own default
        // otherwise.
        if (format != null)
            builder.AddAttribute(sequence + 3, "Format", format);
        builder.CloseComponent();
    }

    #endregion
}
