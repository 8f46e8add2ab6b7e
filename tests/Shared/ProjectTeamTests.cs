/*
 * Renders the project team editor inside an EditForm with seven users. The tests check which users
 * each of its six typeaheads offers, how typed names are matched, which fields are marked changed
 * and which leads the status makes required. User 7 holds two job types, so that user appears in
 * two pickers. Changed collects the labels carrying a .fa-circle icon, which the tests expect only
 * on fields that differ from DtoOriginal.
 */
using Bunit;
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos.Projects;
using MELVATIA.Infrastructure.Dtos.Users;
using MELVATIA.Model.Enums;
using MELVATIA.Web.Client.Common.Shared;

namespace MELVATIA.Tests.Shared;

public class ProjectTeamTests : FormTestContext
{
    /// <summary>
    /// JobTypeIds takes every job passed, so one user can fill several roles.
    /// </summary>
    private static UserDto User(int id, string first, string last, params JobTypeEnum[] jobs) =>
        new() { UserId = id, FirstName = first, LastName = last, JobTypeIds = [.. jobs] };

    private static readonly List<UserDto> Users =
    [
        User(1, "Ann", "Lee", JobTypeEnum.ProjectManager),
        User(2, "Bob", "Stone", JobTypeEnum.AssistantProjectManager),
        User(3, "Cid", "Ray", JobTypeEnum.Estimator),
        User(4, "Dee", "Fox", JobTypeEnum.AssistantEstimator),
        User(5, "Eve", "Hill", JobTypeEnum.ProjectCoordinator),
        User(6, "Fay", "Moss", JobTypeEnum.FieldLeader),
        User(7, "Gus", "Kerr", JobTypeEnum.ProjectManager, JobTypeEnum.Estimator),
    ];

    /// <summary>
    /// Builds a fresh team on each call, with user 1 as lead manager, user 2 as the only manager
    /// and empty coordinator and estimator lists.
    /// </summary>
    private static ProjectTeamDto Team() => new()
    {
        LeadProjectManager = Users[0],
        ProjectManagers = [Users[1]],
        ProjectCoordinators = [],
        Estimators = [],
    };

    /// <summary>
    /// DtoOriginal is a separate Team(), so edits to dto show up as changes against it.
    /// </summary>
    private IRenderedComponent<ProjectTeam> RenderTeam(ProjectTeamDto dto, ProjectStatusTypeEnum? status = null) =>
        RenderInForm<ProjectTeam>(dto, p => p.Add(x => x.Dto, dto).Add(x => x.DtoOriginal, Team()).Add(x => x.TeamUsers, Users).Add(x => x.ProjectStatusTypeId, status));

    private static string[] Changed(IRenderedComponent<ProjectTeam> cut) =>
        cut.FindAll("label").Where(l => l.QuerySelector(".fa-circle") != null).Select(l => l.TextContent.Trim()).ToArray();

    [Theory]
    [InlineData(0, new[] { "Ann Lee", "Gus Kerr" })]
    [InlineData(1, new[] { "Bob Stone" })]
    [InlineData(2, new[] { "Eve Hill" })]
    [InlineData(3, new[] { "Cid Ray", "Gus Kerr" })]
    [InlineData(4, new[] { "Dee Fox" })]
    [InlineData(5, new[] { "Fay Moss" })]
    public void EachPicker_OffersTheUsersOfItsJobType(int picker, string[] offered)
    {
        var cut = RenderTeam(Team());

        cut.FindAll(".blazored-typeahead__dropdown")[picker].Click();

        Assert.Equal(offered, Texts(cut, ".blazored-typeahead__result"));
    }

    [Fact]
    public void TypedText_MatchesFirstOrLastNameIgnoringCase()
    {
        var cut = RenderTeam(Team());

        // The first picker matches a last name typed in upper case.
        cut.FindAll(".blazored-typeahead__input")[0].Input("KERR");

        cut.WaitForAssertion(() => Assert.Equal(["Gus Kerr"], Texts(cut, ".blazored-typeahead__result")));
    }

    [Fact]
    public void PickingAnotherLead_SetsItAndMarksOnlyThatFieldChanged()
    {
        var dto = Team();
        // A null coordinator list must not stop rendering or break the change marks.
        dto.ProjectCoordinators = null!;
        var cut = RenderTeam(dto);
        Assert.Empty(Changed(cut));

        // The lead picker holds one user, so the current one is removed before another is picked.
        cut.FindAll(".blazored-typeahead__remove")[0].Click();
        Pick(cut, "Gus Kerr");

        // Only the lead label gets the change mark, because every other field still equals
        // DtoOriginal.
        Assert.Equal(7, dto.LeadProjectManager!.UserId);
        Assert.Equal(["Lead Project Manager"], Changed(cut));
    }

    [Theory]
    [InlineData(ProjectStatusTypeEnum.Draft, true, true)]
    [InlineData(ProjectStatusTypeEnum.Awarded, true, false)]
    [InlineData(ProjectStatusTypeEnum.Closeout, false, false)]
    [InlineData(null, false, false)]
    public void Leads_AreRequiredByProjectStatus(ProjectStatusTypeEnum? status, bool leadManager, bool leadEstimator)
    {
        var required = Texts(RenderTeam(Team(), status), "label").Where(l => l.EndsWith('*')).ToList();

        Assert.Equal(leadManager, required.Contains("Lead Project Manager *"));
        Assert.Equal(leadEstimator, required.Contains("Lead Estimator *"));
    }
}
