/*
 * Checks the form controls rendered by FormHost for a FormModel, and EditSelect on its own. Each
 * control sits in an element with its own id; the tests read its label, change its input, read the
 * bound property back from the same model by reflection, and look for the .fa-circle unsaved
 * marker, helper or unit text, validation messages and the disabled state of the create radio
 * group. Pick<T> renders EditSelect<T> inside a bare EditForm over a Box<T> to show how one option
 * string is parsed into each value type. The invariant culture keeps dates and decimals
 * stringifying the same on every machine.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Bunit;
using MELVATIA.Common.Enums;
using MELVATIA.Web.Client.Common.FormControls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace MELVATIA.Tests.Client;

/// <summary>
/// The Display names are the label texts the theory expects, and the starting values are what each
/// control is changed away from.
/// </summary>
public class FormModel
{
    /// <summary>
    /// Text starts at "a", so setting it back to "a" in Control_ChangedBackClearsTheMarker returns
    /// it to its starting value.
    /// </summary>
    [Required, Display(Name = "Title")] public string Text { get; set; } = "a";
    [Display(Name = "Notes")] public string Notes { get; set; } = "n";
    [Display(Name = "Colour")] public string Color { get; set; } = "#000000";
    [Required, Display(Name = "Status")] public ProjectStatusTypeEnum? Status { get; set; } = ProjectStatusTypeEnum.Draft;
    [Display(Name = "Billable")] public bool Flag { get; set; }
    /// <summary>
    /// Due starts null; the date case changes it to 2024-05-01, which reads back as "05/01/2024
    /// 00:00:00" under the invariant culture.
    /// </summary>
    [Required, Display(Name = "Due")] public DateTime? Due { get; set; }
    [Display(Name = "Count")] public int Count { get; set; }
    [Required, Display(Name = "Budget")] public decimal Budget { get; set; }
    [Display(Name = "Markup")] public decimal? Markup { get; set; }
    [Display(Name = "Stage")] public ProjectStatusTypeEnum Stage { get; set; }
    [Required, Display(Name = "Kind")] public ProjectStatusTypeEnum Kind { get; set; }
    [Display(Name = "Owner")] public string Owner { get; set; } = "x";
}

public class FormControlTests : ClientTestContext
{
    /// <summary>
    /// Under the invariant culture Convert.ToString yields "12.5" for decimals and the month-first
    /// date form the date case expects.
    /// </summary>
    public FormControlTests() => CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

    /// <summary>
    /// Collapses every whitespace run to one space and trims, so a label split across lines
    /// compares as e.g. "Title *".
    /// </summary>
    private static string Text(AngleSharp.Dom.IElement e) => Regex.Replace(e.TextContent, @"\s+", " ").Trim();

    /// <summary>
    /// Columns: wrapper id, selector of the element to change inside it, value sent with Change,
    /// bound property, that property's value after Convert.ToString, and expected label text; the
    /// checkbox case sends true and expects "True".
    /// </summary>
    [Theory]
    [InlineData("text", "input", "b", "Text", "b", "Title *")]
    [InlineData("area", "textarea", "m", "Notes", "m", "Notes")]
    [InlineData("color", "input", "#ff0000", "Color", "#ff0000", "Colour")]
    [InlineData("select", "select", "Awarded", "Status", "Awarded", "Status *")]
    [InlineData("check", "input", true, "Flag", "True", "Billable")]
    [InlineData("date", "input", "2024-05-01", "Due", "05/01/2024 00:00:00", "Due *")]
    [InlineData("number", "input", "5", "Count", "5", "Count *")]
    [InlineData("currency", "input", "12.5", "Budget", "12.5", "Budget *")]
    [InlineData("percent", "input", "7.5", "Markup", "7.5", "Markup")]
    [InlineData("radio", "input[value=Awarded]", "Awarded", "Stage", "Awarded", "Stage *")]
    [InlineData("create", "input[value=Awarded]", "Awarded", "Kind", "Awarded", "Kind *")]
    [InlineData("generic", "input", "y", "Owner", "y", "Owner")]
    public void Control_ShowsItsLabelAndBindsAndMarksAnUnsavedChange(string id, string input, object typed, string property, string stored, string label)
    {
        var model = new FormModel();
        var cut = Render<FormHost>(p => p.Add(h => h.Model, model));
        // No marker may show before any change, so a marker afterwards comes from the change
        // itself.
        Assert.Equal(label, Text(cut.Find($"#{id} label")));
        Assert.Empty(cut.FindAll($"#{id} .fa-circle"));

        // For the two radio groups the selector picks the input whose value is Awarded, so Change
        // selects that option.
        cut.Find($"#{id} {input}").Change(typed);

        // Reads the property from the same model instance given to FormHost, which proves the
        // control wrote its value back.
        Assert.Equal(stored, Convert.ToString(typeof(FormModel).GetProperty(property)!.GetValue(model)));
        // CreateEditRadioGroup has no unsaved marker.
        Assert.Equal(id == "create" ? 0 : 1, cut.FindAll($"#{id} .fa-circle").Count);
    }

    [Fact]
    public void Control_ChangedBackClearsTheMarker()
    {
        var cut = Render<FormHost>(p => p.Add(h => h.Model, new FormModel()));

        // Changing to "b" and then back to the starting "a" must leave no marker.
        cut.Find("#text input").Change("b");
        cut.Find("#text input").Change("a");

        Assert.Empty(cut.FindAll("#text .fa-circle"));
    }

    [Theory]
    [InlineData("color", "Pick one")]
    [InlineData("select", "Stage now")]
    [InlineData("date", "Due by")]
    [InlineData("number", "pcs")]
    [InlineData("currency", "$")]
    [InlineData("percent", "%")]
    public void Control_ShowsItsHelperOrUnitText(string id, string text)
    {
        var cut = Render<FormHost>(p => p.Add(h => h.Model, new FormModel()));

        // The selector list matches either kind of text and Find returns the first match, so each
        // control must show its text in one of the two.
        Assert.Equal(text, cut.Find($"#{id} .form-text, #{id} .input-group-text").TextContent);
    }

    [Fact]
    public void Control_ShowsItsValidationMessage()
    {
        var cut = Render<FormHost>(p => p.Add(h => h.Model, new FormModel()));
        // Takes the EditContext of the EditForm inside FormHost, so messages added through a new
        // store land on the fields the controls bind.
        var context = cut.FindComponent<EditForm>().Instance.EditContext!;
        var messages = new ValidationMessageStore(context);
        foreach (var name in new[] { "Text", "Kind", "Owner" })
            messages.Add(context.Field(name), name + " is wrong");

        // Notifying on the renderer's dispatcher makes the controls re-render; messages are
        // expected in render order Text, Kind, Owner.
        cut.InvokeAsync(context.NotifyValidationStateChanged);

        Assert.Equal(new[] { "Text is wrong", "Kind is wrong", "Owner is wrong" }, cut.FindAll(".validation-message").Select(m => m.TextContent));
    }

    [Fact]
    public void CreateEditRadioGroup_DisabledLocksTheOptions()
    {
        // With CreateEnabled false the create group's fieldset must carry disabled, while the
        // plain radio group's inputs stay enabled.
        var cut = Render<FormHost>(p => p.Add(h => h.Model, new FormModel()).Add(h => h.CreateEnabled, false));

        Assert.True(cut.Find("#create fieldset").HasAttribute("disabled"));
        Assert.False(cut.Find("#radio input").HasAttribute("disabled"));
    }

    /// <summary>
    /// Gives EditForm a model object and the ValueExpression a property to name.
    /// </summary>
    private class Box<T>
    {
        public T Value { get; set; } = default!;
    }

    /// <summary>
    /// Renders EditSelect&lt;T&gt; starting at start, selects the option text, and returns whatever
    /// ValueChanged wrote into the box.
    /// </summary>
    private T Pick<T>(T start, string option)
    {
        var box = new Box<T> { Value = start };
        var cut = Render<EditForm>(p => p.Add(f => f.Model, box).Add(f => f.ChildContent, (RenderFragment<EditContext>)(_ => b =>
        {
            b.OpenComponent<EditSelect<T>>(0);
            b.AddAttribute(1, "Value", box.Value);
            b.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<T>(box, v => box.Value = v));
            // Names box.Value as the bound field, which an input control needs to identify the
            // field it edits.
            b.AddAttribute(3, "ValueExpression", (Expression<Func<T>>)(() => box.Value));
            b.AddAttribute(4, "LabelTextOverride", "Pick");
            b.CloseComponent();
        })));
        cut.Find("select").Change(option);
        return box.Value;
    }

    /// <summary>
    /// "7" parses to 7; "x" into int? gives 0, not the start 3; "" into byte gives 0; "nope" into
    /// Guid gives Guid.Empty over the random start; a string is taken as is; "" into a nullable
    /// enum gives null; "Unknown" into a plain enum gives Draft rather than keeping Active.
    /// </summary>
    [Fact]
    public void EditSelect_ParsesTheOptionIntoItsType()
    {
        Assert.Equal(7, Pick(0, "7"));
        Assert.Equal(0, Pick<int?>(3, "x"));
        Assert.Equal((byte)0, Pick((byte)4, ""));
        Assert.Equal(2.5f, Pick(0f, "2.5"));
        Assert.Equal(Guid.Empty, Pick(Guid.NewGuid(), "nope"));
        Assert.Equal("free", Pick("", "free"));
        Assert.Equal(ProjectStatusTypeEnum.Awarded, Pick<ProjectStatusTypeEnum?>(null, "Awarded"));
        Assert.Null(Pick<ProjectStatusTypeEnum?>(ProjectStatusTypeEnum.Active, ""));
        Assert.Equal(ProjectStatusTypeEnum.Draft, Pick(ProjectStatusTypeEnum.Active, "Unknown"));
    }
}
