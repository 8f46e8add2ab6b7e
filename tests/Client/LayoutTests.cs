/*
 * Checks which entries the top NavMenu and the project SideNavMenu show for different signed-in
 * users. The local SignIn builds a company whose settings JSON switches the JPAC module on or off,
 * or passes no company when the id is 0, then calls the base SignIn, which registers authorization
 * for the given roles. Menu and Items flatten the visible entries into "|"-joined text compared as
 * a whole, so order matters. SideNav cascades a MainLayoutSideBarNav named "Layout" that carries
 * project 5, an optional header and the signed-in user's claims.
 */
using System.Security.Claims;
using System.Text.RegularExpressions;
using Blazored.Modal;
using Bunit;
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos.Projects;
using MELVATIA.Model;
using MELVATIA.Web.Client.Common.Layouts;
using MELVATIA.Web.Common.UserIdentity;
using Microsoft.AspNetCore.Components;

namespace MELVATIA.Tests.Client;

public class LayoutTests : ClientTestContext
{
    /// <summary>
    /// An id of 0 passes a null company, which the base SignIn turns into company id 0.
    /// </summary>
    private ClaimsPrincipal SignIn(int companyId, bool jpac, params string[] roles) => SignIn(
        companyId > 0 ? new Company { Id = companyId, Name = "Acme", CompanySettingsData = "{\"Modules\":{\"JPAC\":{\"IsActive\":" + (jpac ? "true" : "false") + "}}}" } : null, roles);

    private static string Norm(string s) => Regex.Replace(s, @"\s+", " ").Trim();

    /// <summary>
    /// Only the first list inside .navbar-collapse is read, Single demands exactly one, and links,
    /// dropdown items and text items are taken in document order.
    /// </summary>
    private static string Menu(IRenderedComponent<NavMenu> cut) => string.Join("|",
        cut.FindAll(".navbar-collapse > ul:first-child").Single().QuerySelectorAll("a.nav-link, .dropdown-item, .dropdown-item-text").Select(a => Norm(a.TextContent)));

    /// <summary>
    /// Company 3 with no role shows only Dashboard and each role adds its group; ProjectAdd yields
    /// two Create Project buttons; with no company, Admin adds the system entries, while the
    /// company roles of the last case add nothing.
    /// </summary>
    [Theory]
    [InlineData(3, "", "Dashboard", 1)]
    [InlineData(3, "PnBReportsViewAssigned", "Dashboard|Reports|Time|Project Team|Customer|Market Segment|Location|Action Flags", 1)]
    [InlineData(3, "ContactView", "Dashboard|Contacts|Companies|People", 1)]
    [InlineData(3, "CompanyView", "Dashboard|Administration|Administration|Company", 1)]
    [InlineData(3, "BidLostReasonsView", "Dashboard|Administration|Administration", 1)]
    [InlineData(3, "ProjectAdd", "Dashboard", 2)]
    [InlineData(0, "Admin", "Dashboard|Administration|System Admin|Companies|Users", 0)]
    [InlineData(0, "ContactView,PnBReportsViewAll,ProjectAdd", "Dashboard", 0)]
    public void NavMenu_ShowsTheItemsTheUsersPoliciesAndCompanyAllow(int companyId, string roles, string menu, int createButtons)
    {
        // RemoveEmptyEntries turns the empty role list into no roles at all.
        SignIn(companyId, false, roles.Split(',', StringSplitOptions.RemoveEmptyEntries));

        var cut = Render<NavMenu>();

        Assert.Equal(menu, Menu(cut));
        Assert.Equal(createButtons, cut.FindAll("button").Count(b => b.TextContent.Contains("Create Project")));
    }

    [Fact]
    public void NavMenu_LinksPointAtTheConfiguredApps()
    {
        SignIn(3, false, "Admin");

        var cut = Render<NavMenu>();

        // The hrefs come from CoreUri and PnBUri as configured in the base context.
        Assert.Equal("http://core/", cut.Find(".navbar-brand").GetAttribute("href"));
        Assert.Contains(cut.FindAll(".dropdown-item"), a => a.GetAttribute("href") == "http://pnb/reports/time");
        Assert.Contains(cut.FindAll(".dropdown-item"), a => a.GetAttribute("href") == "http://core/systemusers");
    }

    [Fact]
    public void NavMenu_DropdownsAndTogglerOpenOnClick()
    {
        SignIn(3, false, "Admin");
        var cut = Render<NavMenu>();
        Assert.Empty(cut.FindAll(".dropdown-menu.show"));

        // Clicking the Contacts toggle must add show to its dropdown; clicking the toggler adds
        // show to the collapsed bar.
        cut.FindAll("a.dropdown-toggle").Single(a => a.TextContent.Contains("Contacts")).Click();
        Assert.Contains("People", cut.Find(".dropdown-menu.show").TextContent);

        cut.Find(".navbar-toggler").Click();
        Assert.Contains("show", cut.Find(".navbar-collapse").ClassList);
    }

    [Fact]
    public void NavMenu_CreateProjectOpensTheDialog()
    {
        SignIn(3, false, "ProjectAdd");
        // The host is rendered so the dialog opened by the button appears in its markup.
        var host = Render<BlazoredModalHost>();
        var cut = Render<NavMenu>();

        // Find returns the first button.btn-primary, which for a ProjectAdd user is expected to be
        // Create Project.
        cut.Find("button.btn-primary").Click();

        Assert.Equal("Create Project", host.Find(".modal-title").TextContent);
    }

    /// <summary>
    /// Always uses company 3 and project 5; a null status leaves the header DTO null.
    /// </summary>
    private IRenderedComponent<CascadingValue<MainLayoutSideBarNav>> SideNav(ProjectStatusTypeEnum? status, bool jpac, params string[] roles)
    {
        var principal = SignIn(3, jpac, roles);
        var layout = new MainLayoutSideBarNav
        {
            ProjectId = 5,
            Dto = status.HasValue ? new ProjectHeaderDto { ProjectId = 5, ProjectStatusTypeId = status.Value } : null,
            UserInfo = new UserClaimBuilder(principal),
        };
        // The side menu is expected to pick up the layout through the cascading name "Layout".
        return Render<CascadingValue<MainLayoutSideBarNav>>(p => p.Add(c => c.Name, "Layout").Add(c => c.Value, layout).AddChildContent<SideNavMenu>());
    }

    private static string Items(IRenderedComponent<CascadingValue<MainLayoutSideBarNav>> cut) =>
        string.Join("|", cut.FindAll("span.d-sm-inline").Select(s => Norm(s.TextContent)));

    /// <summary>
    /// Null and Draft show three items; Submitted adds Proposals and Change Log; Active adds TPAC
    /// SPR; Awarded without JPAC adds Accounting and JPAC Interconnection; with JPAC on at Closeout
    /// or Complete, the JPAC group appears and its last item depends on which chart role was given.
    /// </summary>
    [Theory]
    [InlineData(null, false, "", "Project Overview|Project Setup|Contacts")]
    [InlineData(ProjectStatusTypeEnum.Draft, true, "", "Project Overview|Project Setup|Contacts")]
    [InlineData(ProjectStatusTypeEnum.Submitted, true, "", "Project Overview|Project Setup|Proposals|Change Log|Contacts")]
    [InlineData(ProjectStatusTypeEnum.Active, false, "", "Project Overview|Project Setup|Proposals|Change Log|Contacts|TPAC SPR")]
    [InlineData(ProjectStatusTypeEnum.Awarded, false, "", "Project Overview|Project Setup|Proposals|Change Log|Contacts|Accounting|JPAC Interconnection|TPAC SPR")]
    [InlineData(ProjectStatusTypeEnum.Closeout, true, "JPACProductivityDifferentialChartAll",
        "Project Overview|Project Setup|Proposals|Change Log|Contacts|JPAC|WBS|WBS Changes|Summary Sheet|Accounting Entry|Accounting Hours|Composite Rate|Percent Complete|Productivity Differential|TPAC SPR")]
    [InlineData(ProjectStatusTypeEnum.Complete, true, "JPACLaborCodeProductivityDifferentialChartAll",
        "Project Overview|Project Setup|Proposals|Change Log|Contacts|JPAC|WBS|WBS Changes|Summary Sheet|Accounting Entry|Accounting Hours|Composite Rate|Percent Complete|Labor Code Differential|TPAC SPR")]
    public void SideNavMenu_ShowsTheItemsOfTheStatusModuleAndPolicies(ProjectStatusTypeEnum? status, bool jpac, string roles, string items)
    {
        var cut = SideNav(status, jpac, roles.Split(',', StringSplitOptions.RemoveEmptyEntries));

        Assert.Equal(items, Items(cut));
    }

    [Fact]
    public void SideNavMenu_LinksPointAtTheProjectInEachApp()
    {
        var cut = SideNav(ProjectStatusTypeEnum.Awarded, true);

        var hrefs = cut.FindAll("a.nav-link").Select(a => a.GetAttribute("href")).ToList();
        // The first link is the project overview in the core app, and the others use the pnb, jpac
        // and tpac addresses from configuration.
        Assert.Equal("http://core/project/5", hrefs[0]);
        Assert.Contains("http://pnb/project/5/proposals", hrefs);
        Assert.Contains("http://jpac/project/5/wbs", hrefs);
        Assert.Contains("http://tpac/project/5/SinglePointOfReviews", hrefs);
    }

    [Fact]
    public void SideNavMenu_JPACHeadersOpenTheirSubmenus()
    {
        var cut = SideNav(ProjectStatusTypeEnum.Active, true);
        // Every submenu starts hidden with d-none.
        Assert.All(cut.FindAll("ul.submenu"), u => Assert.Contains("d-none", u.ClassList));

        // The first header opens only its own submenu and turns its arrow down, while the second
        // submenu stays hidden until its own header is clicked.
        cut.FindAll(".expandable-menu-header")[0].Click();
        Assert.Contains("d-block", cut.FindAll("ul.submenu")[0].ClassList);
        Assert.Contains("fa-angle-down", cut.FindAll(".expandable-menu-header i")[0].ClassList);
        Assert.Contains("d-none", cut.FindAll("ul.submenu")[1].ClassList);

        cut.FindAll(".expandable-menu-header")[1].Click();
        Assert.Contains("d-block", cut.FindAll("ul.submenu")[1].ClassList);
    }
}
