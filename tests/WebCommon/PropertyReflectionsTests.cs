/*
 * Checks how PropertyReflections turns a property's attributes into a label, a short label and a
 * required flag, using Labelled to cover each mix of Display, Description and Required. It also
 * covers the prebuilt property lists for program DTOs and the exceptions thrown for unknown names.
 * The last test checks that FluentValidationHelpers makes validation messages use the same display
 * names.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using FluentValidation;
using MELVATIA.Web.Common;

namespace MELVATIA.Tests.WebCommon;

public class PropertyReflectionsTests
{
    /// <summary>
    /// Each property carries a different attribute mix, and the theory below lists the label rules
    /// they expose.
    /// </summary>
    private class Labelled
    {
        [Display(Name = "Start", ShortName = "St"), Description("Start Date")]
        public DateTime Start { get; set; }

        [Display(Name = "Ends")]
        public DateTime? End { get; set; }

        [Description("Notes field")]
        public string? Notes { get; set; }

        /// <summary>
        /// Whitespace-only names check that blank display text falls back to the member name.
        /// </summary>
        [Display(Name = " ", ShortName = " ")]
        public int? Blank { get; set; }

        [Required]
        public string? ProjectCode { get; set; }

        public bool Flag { get; set; }
    }

    [Fact]
    public void ProgramLists_GiveTheDtoLabels()
    {
        // Labels come from the DTOs' own attributes, looked up by property name, with an optional
        // short form.
        Assert.Equal("End Date", PropertyReflections.ContractDtoProperties.GetLabelName("EndDate"));
        Assert.Equal("Grace Period", PropertyReflections.JPACProjectDtoProperties.GetLabelName("GracePeriod", isShortName: true));
        Assert.Equal("Use JPAC", PropertyReflections.GetLabelName(PropertyReflections.GetJPACProjectDtoProperty("UseJPAC")));
    }

    /// <summary>
    /// Description beats Display.Name for the label, and ShortName gives the short label. The short
    /// label falls back to the label, and the label falls back to the member name as written.
    /// Non-nullable value types and [Required] properties count as required; nullable ones do not.
    /// </summary>
    [Theory]
    [InlineData("Start", "Start Date", "St", true)]
    [InlineData("End", "Ends", "Ends", false)]
    [InlineData("Notes", "Notes field", "Notes field", false)]
    [InlineData("Blank", "Blank", "Blank", false)]
    [InlineData("ProjectCode", "ProjectCode", "ProjectCode", true)]
    [InlineData("Flag", "Flag", "Flag", true)]
    public void Labels_ShortLabels_AndRequired(string name, string label, string shortLabel, bool required)
    {
        var property = PropertyReflections.GetDtoProperty<Labelled>(name);

        Assert.Equal((label, shortLabel, required),
            (PropertyReflections.GetLabelName(property), PropertyReflections.GetLabelShortName(property), PropertyReflections.IsRequired(property)));
    }

    [Fact]
    public void UnknownNames_Throw()
    {
        // A name missing from a prebuilt list throws ArgumentException, and lookup by name is
        // case-sensitive, so a lowercase name throws InvalidOperationException. The generic lookup
        // throws a plain Exception naming the property and the type. A null property counts as not
        // required.
        Assert.Throws<ArgumentException>(() => PropertyReflections.ContractDtoProperties.GetLabelName("Nope"));
        Assert.Throws<InvalidOperationException>(() => PropertyReflections.GetContractDtoProperty("enddate"));
        Assert.Equal("Property Nope not found in Labelled", Assert.Throws<Exception>(() => PropertyReflections.GetDtoProperty<Labelled>("Nope")).Message);
        Assert.False(PropertyReflections.IsRequired(null!));
    }

    private class LabelledValidator : AbstractValidator<Labelled>
    {
        public LabelledValidator()
        {
            RuleFor(x => x.End).NotNull();
            RuleFor(x => x.ProjectCode).NotNull();
        }
    }

    [Fact]
    public void FluentValidation_NamesPropertiesByDisplayNameElseMemberName()
    {
        // Installs the resolver before validating, so the messages below use the resolved names.
        FluentValidationHelpers.SetupDisplayNameResolver();

        var errors = new LabelledValidator().Validate(new Labelled()).Errors.Select(e => e.ErrorMessage);

        // End is named by its Display.Name of Ends; ProjectCode has no display name and keeps its
        // member name.
        Assert.Equal(["'Ends' must not be empty.", "'ProjectCode' must not be empty."], errors);
    }
}
