/*
 * Renders three project setup components inside an EditForm. Each test checks that inputs write
 * into the bound DTO, and that the project status or the DTO's own state decides which fields are
 * required, locked or offered. Required collects the labels ending in an asterisk, which is how
 * these components mark required fields. The JPAC tests use a DTO whose update cycle lists Monday
 * then Thursday. The TPAC test offers one enabled and one disabled schedule type.
 */
using Bunit;
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos.Contracts;
using MELVATIA.Model.JPAC.SerializedObjects;
using MELVATIA.Web.Client.Common.Shared;
using JPAC = MELVATIA.Infrastructure.Dtos.JPAC;
using TPAC = MELVATIA.Infrastructure.Dtos.TPAC;

namespace MELVATIA.Tests.Shared;

public class ProjectSetupTests : FormTestContext
{
    private static string[] Required<T>(IRenderedComponent<T> cut) where T : Microsoft.AspNetCore.Components.IComponent =>
        Texts(cut, "label").Where(l => l.EndsWith('*')).ToArray();

    /// <summary>
    /// DtoOriginal is an empty contract, and ContractTypes supplies the two options that follow the
    /// placeholder.
    /// </summary>
    private IRenderedComponent<ContractInformation> RenderContract(ContractDto dto, ProjectStatusTypeEnum status, string? message = null) =>
        RenderInForm<ContractInformation>(dto, p => p
            .Add(x => x.Dto, dto)
            .Add(x => x.DtoOriginal, new ContractDto())
            .Add(x => x.ContractTypes, [new() { Id = 1, Name = "Lump Sum" }, new() { Id = 2, Name = "Time and Material" }])
            .Add(x => x.ProjectStatusTypeId, status)
            .Add(x => x.UserMessage, message));

    [Fact]
    public void ContractInformation_WritesWhatTheUserEnters()
    {
        var dto = new ContractDto();
        var cut = RenderContract(dto, ProjectStatusTypeEnum.PrebackLog, "Enter the contract");

        // Ids are matched by prefix only.
        cut.Find("input[id^=ProjectNumber]").Change("J-100");
        // Selecting value 2 sets ContractTypeId to 2, Time and Material.
        cut.Find("select").Change("2");
        cut.Find("input[id^=StartDate]").Change("2024-05-01");
        // Choosing the True radio sets IsTaxExempt.
        cut.Find("input[type=radio][value=True]").Change("True");

        Assert.Equal(("J-100", 2, new DateTime(2024, 5, 1), true), (dto.ProjectNumber, dto.ContractTypeId, dto.StartDate, dto.IsTaxExempt));
        Assert.Equal("Enter the contract", cut.Find("p.text-primary").TextContent);
        Assert.Equal(["Select...", "Lump Sum", "Time and Material"], Texts(cut, "option"));
    }

    [Theory]
    [InlineData(ProjectStatusTypeEnum.Awarded, true, false)]
    [InlineData(ProjectStatusTypeEnum.PrebackLog, false, true)]
    [InlineData(ProjectStatusTypeEnum.Closeout, false, false)]
    public void ContractInformation_StatusLocksDatesOrRequiresProjectNumber(ProjectStatusTypeEnum status, bool datesLocked, bool numberRequired)
    {
        var cut = RenderContract(new ContractDto(), status);

        Assert.All(cut.FindAll("input[type=date]"), d => Assert.Equal(datesLocked, d.HasAttribute("disabled")));
        Assert.Equal(numberRequired, Required(cut).Contains("Project Number *"));
        Assert.Empty(cut.FindAll("p.text-primary"));
    }

    /// <summary>
    /// Day names come from the current culture, so the expected labels match whichever culture the
    /// test runs under.
    /// </summary>
    private static readonly string[] Days = System.Globalization.DateTimeFormatInfo.CurrentInfo.AbbreviatedDayNames;

    private static JPAC.ProjectDto Jpac(DateTime? firstUpdate) => new()
    {
        FirstUpdateDate = firstUpdate,
        Data = new ProjectData { UpdateCycle = [new() { DayOfWeek = DayOfWeek.Monday }, new() { DayOfWeek = DayOfWeek.Thursday }] },
    };

    [Fact]
    public void ProjectSetupJPAC_SwitchingOnRequiresTheScheduleAndWritesTheDays()
    {
        var dto = Jpac(null);
        var cut = RenderInForm<ProjectSetupJPAC>(dto, p => p.Add(x => x.Dto, dto));
        // Before JPAC is switched on, only Use JPAC is required.
        Assert.Equal(["Use JPAC *"], Required(cut));

        cut.Find("input[type=radio][value=True]").Change("True");
        // Index 1 is the second cycle entry, Thursday, so the values become false and true.
        cut.FindAll("input[type=checkbox]")[1].Change(true);
        cut.Find("input[type=number]").Change("3");

        Assert.True(dto.UseJPAC);
        Assert.Equal([false, true], dto.Data.UpdateCycle.Select(x => x.Value));
        Assert.Equal(3, dto.Data.GracePeriod);
        // Once JPAC is on, the first update date, update cycle and grace period are required as
        // well.
        Assert.Equal(["Use JPAC *", "First Update Date *", "Update Cycle *", "Grace Period *"], Required(cut));
        Assert.Equal([Days[(int)DayOfWeek.Monday], Days[(int)DayOfWeek.Thursday]], Texts(cut, ".form-check-inline label"));
    }

    [Theory]
    [InlineData(-1, true)]
    [InlineData(0, false)]
    [InlineData(null, false)]
    public void ProjectSetupJPAC_LocksAFirstUpdateDateThatHasPassed(int? daysFromToday, bool locked)
    {
        // A null offset leaves FirstUpdateDate unset.
        var dto = Jpac(daysFromToday is int days ? DateTime.Today.AddDays(days) : null);

        var cut = RenderInForm<ProjectSetupJPAC>(dto, p => p.Add(x => x.Dto, dto));

        // The lock is a disabled fieldset around the date input, not a disabled input.
        Assert.Equal(locked, cut.Find("input[type=date]").Closest("fieldset")!.HasAttribute("disabled"));
        Assert.Equal(locked, cut.Markup.Contains("First Update Date passed, it is now locked."));
    }

    [Fact]
    public void ProjectSetupTPAC_ScheduleTypeIsChosenOnceSwitchedOnAndOnlyAmongAvailableTypes()
    {
        var dto = new TPAC.ProjectDto();
        var lists = new TPAC.TPACProjectListsDto
        {
            ScheduleTypes = [new() { Value = 1, Text = "Weekly" }, new() { Value = 2, Text = "Monthly", IsDisabled = true, Description = "Needs a longer project" }],
        };
        var cut = RenderInForm<ProjectSetupTPAC>(dto, p => p.Add(x => x.Dto, dto).Add(x => x.ProjectLists, lists));
        // The second fieldset holds the schedule types and is disabled until TPAC is switched on.
        Assert.True(cut.FindAll("fieldset")[1].HasAttribute("disabled"));

        cut.Find("input[type=radio][value=True]").Change("True");
        // Value 1 is Weekly, the enabled schedule type.
        cut.Find("input[type=radio][value='1']").Change("1");

        Assert.True(dto.UseTPAC);
        Assert.Equal(1, dto.SinglePointOfReviewScheduleTypeLookupId);
        var types = cut.FindAll("fieldset")[1].QuerySelectorAll("fieldset");
        // Each schedule type has its own fieldset. Only the one marked IsDisabled is disabled, and
        // only that one shows its Description in a small element.
        Assert.Equal([false, true], types.Select(t => t.HasAttribute("disabled")));
        Assert.Equal("Needs a longer project", types[1].QuerySelector("small")!.TextContent);
        Assert.Null(types[0].QuerySelector("small"));
    }
}
