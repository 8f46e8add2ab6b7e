using Bunit;
using MELVATIA.Tests.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace MELVATIA.Tests.Shared;

/// <summary>Renders components as the apps place them (form controls inside an EditForm) and works their typeaheads.</summary>
public abstract class FormTestContext : ClientTestContext
{
    protected IRenderedComponent<T> RenderInForm<T>(object model, Action<ComponentParameterCollectionBuilder<T>> parameters) where T : IComponent
        => Render<EditForm>(f => f.Add(x => x.Model, model).Add<T, EditContext>(x => x.ChildContent, _ => parameters)).FindComponent<T>();

    /// <summary>Opens the drop-down of the typeahead at that index and picks the suggestion reading text.</summary>
    protected static void Pick<T>(IRenderedComponent<T> cut, string text, int typeahead = 0) where T : IComponent
    {
        cut.FindAll(".blazored-typeahead__dropdown")[typeahead].Click();
        cut.FindAll(".blazored-typeahead__result").First(r => r.TextContent.Trim() == text).Click();
    }

    protected static string[] Texts<T>(IRenderedComponent<T> cut, string selector) where T : IComponent
        => cut.FindAll(selector).Select(e => e.TextContent.Trim()).ToArray();
}
