/*
 * Renders the dashboard cards, the generic collapsible Card and the audit-field panel, and checks
 * what each shows for its inputs and how clicks toggle their content. ProjectCard and
 * ProjectStatusCard receive the reflected property list of ProjectDashboardDto along with the
 * data. Project builds one dashboard row whose status decides which figures a ProjectCard shows.
 * The constructor fixes the current culture to en-US so money, numbers and dates format the same
 * everywhere, which the text assertions depend on.
 */
using System.Globalization;
using System.Reflection;
using Bunit;
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos;
using MELVATIA.Infrastructure.Dtos.ProjectActions;
using MELVATIA.Infrastructure.Dtos.Projects;
using MELVATIA.Web.Client.Common.Cards;
using MELVATIA.Web.Client.Common.Helpers;
using Microsoft.AspNetCore.Components;

namespace MELVATIA.Tests.Client;

public class CardTests : ClientTestContext
{
    /// <summary>
    /// Read once by reflection and passed unchanged as DtoProperties to every card rendered here.
    /// </summary>
    private static readonly List<PropertyInfo> Props = typeof(ProjectDashboardDto).GetProperties().ToList();

    /// <summary>
    /// xUnit builds a new instance for each test, so the culture is set before every render.
    /// </summary>
    public CardTests() => CultureInfo.CurrentCulture = new CultureInfo("en-US");

    /// <summary>
    /// Completion 73 feeds the progress donut. Contract value 1234567 and bid value 900000 appear
    /// as "$1,234,567" and "$900,000" under en-US.
    /// </summary>
    private static ProjectDashboardDto Project(ProjectStatusTypeEnum status, int id = 5, string name = "Clinic") => new()
    {
        Id = id, Name = name, ProjectNumber = "P-1", ProposalNumber = "Q-1", CustomerName = "Acme",
        ProjectStatusTypeId = status, Completion = 73, ContractValue = 1234567, BidValue = 900000,
        LeadEstimatorName = "Eve", ProjectManagerNames = "Max",
        AuditFields = new AuditFieldsDto { CreatedByName = "Ann" },
    };

    /// <summary>
    /// Active and Awarded cards show the contract value, and Draft shows the bid value. Only Active
    /// shows the completion donut. The card's border class is "border-color-status-" plus the
    /// lowercased status name.
    /// </summary>
    [Theory]
    [InlineData(ProjectStatusTypeEnum.Active, "Contract Value$1,234,567", "Total Cost to Date", true)]
    [InlineData(ProjectStatusTypeEnum.Awarded, "Contract Value$1,234,567", "Awarded Date", false)]
    [InlineData(ProjectStatusTypeEnum.Draft, "Bid Value$900,000", "Lead EstimatorEve", false)]
    public void ProjectCard_ShowsTheFiguresOfItsStatus(ProjectStatusTypeEnum status, string value, string label, bool donut)
    {
        var cut = Render<ProjectCard>(p => p.Add(c => c.Dto, Project(status)).Add(c => c.DtoProperties, Props));

        // Newlines and spaces are stripped from both sides, so the check ignores how label and
        // value are split across elements.
        var text = cut.Find(".card-body").TextContent.Replace("\n", "").Replace(" ", "");
        Assert.Contains(value.Replace(" ", ""), text);
        Assert.Contains(label.Replace(" ", ""), text);
        Assert.Equal(donut, cut.Markup.Contains("% Complete"));
        Assert.Contains("border-color-status-" + status.ToString().ToLower(), cut.Find(".card").ClassList);
        // The card links to its project by its id, here 5.
        Assert.Equal("http://core/project/5", cut.Find("a").GetAttribute("href"));
    }

    [Fact]
    public void ProjectCard_ActiveDonutGetsDoneAndNotDone()
    {
        Render<ProjectCard>(p => p.Add(c => c.Dto, Project(ProjectStatusTypeEnum.Active)).Add(c => c.DtoProperties, Props));

        // The donut data goes to the setupProgressDonutChart call as its second argument: 73 done
        // and 100 − 73 = 27 not done.
        var call = JSInterop.VerifyInvoke("setupProgressDonutChart");
        var data = Assert.IsAssignableFrom<IEnumerable<MELVATIA.Infrastructure.Dtos.Charts.DonutChartDto>>(call.Arguments[1]);
        Assert.Equal(new[] { ("done", 73m), ("not done", 27m) }, data.Select(d => (d.Category, (decimal)d.Value)));
    }

    [Fact]
    public void ProjectCard_ToggleShowsAndHidesTheDetailRow()
    {
        // The detail row with project managers and creator is hidden until the button is clicked,
        // and a second click hides it again. While the row is open, the button icon is
        // fa-angle-down.
        var cut = Render<ProjectCard>(p => p.Add(c => c.Dto, Project(ProjectStatusTypeEnum.Submitted)).Add(c => c.DtoProperties, Props));
        Assert.DoesNotContain("Project Managers", cut.Markup);

        cut.Find("button").Click();
        Assert.Contains("Project Managers", cut.Markup);
        Assert.Contains("Created By", cut.Markup);
        Assert.Contains("fa-angle-down", cut.Find("button i").ClassName);

        cut.Find("button").Click();
        Assert.DoesNotContain("Project Managers", cut.Markup);
    }

    [Fact]
    public void ProjectCard_OpenActionsShowTheirCount()
    {
        var dto = Project(ProjectStatusTypeEnum.Draft);
        // Two open actions show the count 2 beside the flag icon.
        dto.ProjectActions = new() { new ProjectActionDto(), new ProjectActionDto() };

        var cut = Render<ProjectCard>(p => p.Add(c => c.Dto, dto).Add(c => c.DtoProperties, Props));

        Assert.Equal("2", cut.Find(".fa-flag").ParentElement!.TextContent.Trim());
    }

    [Fact]
    public void ProjectStatusCard_HeaderCountsAndClickListsTheCards()
    {
        var items = new List<ProjectDashboardDto> { Project(ProjectStatusTypeEnum.PrebackLog, 1, "Alpha"), Project(ProjectStatusTypeEnum.PrebackLog, 2, "Beta") };
        // The header shows the status display name with the item count. Clicking it lists one card
        // per item in order, and a second click removes them.
        var cut = Render<ProjectStatusCard>(p => p.Add(c => c.Status, ProjectStatusTypeEnum.PrebackLog).Add(c => c.Items, items).Add(c => c.DtoProperties, Props));

        var header = cut.Find(".project-status-card");
        Assert.Equal("Pre-Backlog (2)", header.TextContent.Trim());
        Assert.Contains("border-color-status-prebacklog", header.ClassList);
        Assert.Empty(cut.FindAll(".card"));

        header.Click();
        Assert.Equal(new[] { "Alpha", "Beta" }, cut.FindAll(".card strong").Select(s => s.TextContent));

        cut.Find(".project-status-card").Click();
        Assert.Empty(cut.FindAll(".card"));
    }

    [Fact]
    public void ProjectStatusCard_NoItemsCountsZero()
    {
        // With Items never set, the header still shows a count of 0 after a click.
        var cut = Render<ProjectStatusCard>(p => p.Add(c => c.Status, ProjectStatusTypeEnum.Lost).Add(c => c.DtoProperties, Props));

        cut.Find(".project-status-card").Click();
        Assert.Equal("Lost (0)", cut.Find(".project-status-card").TextContent.Trim());
    }

    [Fact]
    public void Card_HeaderClickTogglesTheBody()
    {
        // With AllowToggle the body starts shown, each header click flips it, and a hidden body
        // shows a right chevron. No warning or success mark appears while
        // RecommendedFieldsComplete is left unset.
        var cut = Render<Card>(p => p.Add(c => c.AllowToggle, true).Add(c => c.Title, "Notes")
            .Add(c => c.ChildContent, (RenderFragment)(b => b.AddContent(0, "inside"))));
        Assert.Equal("inside", cut.Find(".card-body").TextContent);
        Assert.Empty(cut.FindAll(".card-header .text-warning, .card-header .text-success"));

        cut.Find(".card-header").Click();
        Assert.Empty(cut.FindAll(".card-body"));
        Assert.Contains("fa-chevron-right", cut.Find(".card-header i").ClassName);

        cut.Find(".card-header").Click();
        Assert.Equal("inside", cut.Find(".card-body").TextContent);
    }

    [Theory]
    [InlineData(true, "", true)]
    [InlineData(false, "Notes", true)]
    [InlineData(false, "", false)]
    public void Card_StartsAsShowCardBodySaysAndHasAHeaderOnlyWithTitleOrToggle(bool toggle, string title, bool header)
    {
        // ShowCardBody false hides the body from the start. A header is rendered only when there
        // is a title or toggling is allowed.
        var cut = Render<Card>(p => p.Add(c => c.AllowToggle, toggle).Add(c => c.Title, title).Add(c => c.ShowCardBody, false));

        Assert.Empty(cut.FindAll(".card-body"));
        Assert.Equal(header, cut.FindAll(".card-header").Count == 1);
    }

    [Fact]
    public void Card_IncompleteRecommendedFieldsWarnInTheHeader()
    {
        // RecommendedFieldsComplete false puts a single warning triangle in the header.
        var cut = Render<Card>(p => p.Add(c => c.Title, "Setup").Add(c => c.RecommendedFieldsComplete, false));

        Assert.Single(cut.FindAll(".card-header .fa-triangle-exclamation"));
    }

    [Theory]
    [InlineData(false, "")]
    [InlineData(true, "row")]
    public void AuditFields_ShowsSetTimesAndNames(bool horizontal, string rowClass)
    {
        var created = new DateTimeOffset(2024, 3, 5, 14, 30, 0, TimeSpan.Zero);
        // Only the created time and both names are set, so the Updated value renders empty.
        // Created shows the local time in the current culture's format.
        var dto = new AuditFieldsDto { CreatedDateTime = created, CreatedByName = "Ann", UpdatedByName = "Bob" };

        var cut = Render<AuditFields>(p => p.Add(c => c.Dto, dto).Add(c => c.LayoutHorizontal, horizontal));

        Assert.Equal(new[] { "Created", "Created By", "Updated", "Updated By" }, cut.FindAll("label").Select(l => l.TextContent));
        Assert.Equal(new[] { created.ToLocalTime().DateTime.ToString(), "Ann", "", "Bob" },
            cut.FindAll(".form-control-plaintext").Select(v => v.TextContent));
        // The horizontal layout is expected to put the "row" class on the outer div.
        Assert.Equal(horizontal, cut.Find("div").ClassList.Contains(rowClass));
    }
}
