/*
 * Renders a "Filters" card holding a multi-select typeahead that writes the chosen single point of
 * review ids straight into FilterDto.SinglePointOfReviewIds. Options come from
 * ListsDto.SinglePointOfReviews. The typeahead calls SearchSinglePointOfReviews to filter them by
 * text and SinglePointOfReviewsBindConverter to turn a picked option into its id. The selected
 * template maps each id back to its display text. Both DTOs are parameters, so the component keeps
 * no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Blazored.Modal.Services;
using Blazored.Toast.Services;
using Blazored.Typeahead;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Model;
using MELVATIA.Web.Client.Common.FormControls;
using MELVATIA.Web.Client.Common.Helpers;
using MELVATIA.Web.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MELVATIA.Infrastructure.Dtos.Helpers;
using MELVATIA.Infrastructure.Dtos.Outputs;

namespace MELVATIA.Web.Client.Common.Shared;

public class OutputsFilter : ComponentBase
{
    /// <summary>
    /// Mutated in place by the ValuesChanged callback, so the caller sees the selection through
    /// this same object.
    /// </summary>
    [Parameter, EditorRequired]
    public OutputsFilterDto FilterDto { get; set; }

    [Parameter, EditorRequired]
    public OutputsFilterListsDto ListsDto { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Card>(0);
        builder.AddAttribute(1, "Title", "Filters");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(cardBuilder =>
        {
            cardBuilder.OpenComponent<EditGeneric<IList<int?>>>(3);
            cardBuilder.AddAttribute(4, "PropertyInfo", PropertyReflections.GetOutputsFilterDtoProperty("SinglePointOfReviewIds"));
            // Points the edit wrapper at the bound property so validation messages can be matched
            // to it.
            cardBuilder.AddAttribute(5, "For", (Expression<Func<IList<int?>>>)(() => FilterDto.SinglePointOfReviewIds));
            cardBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(editBuilder =>
            {
                editBuilder.OpenComponent<BlazoredTypeahead<SelectOptionDto<int>, int?>>(7);
                editBuilder.AddAttribute(8, "SearchMethod", (Func<string, Task<IEnumerable<SelectOptionDto<int>>>>)SearchSinglePointOfReviews);
                editBuilder.AddAttribute(9, "Placeholder", "Search...");
                editBuilder.AddAttribute(10, "ConvertMethod", (Func<SelectOptionDto<int>, int?>)SinglePointOfReviewsBindConverter);
                editBuilder.AddAttribute(11, "EnableDropDown", true);
                editBuilder.AddAttribute(12, "ShowDropDownOnFocus", true);
                editBuilder.AddAttribute(13, "MaximumSuggestions", 100);
                editBuilder.AddAttribute(14, "Values", FilterDto.SinglePointOfReviewIds);
                // Assigns the new list onto FilterDto, replacing the previous list rather than
                // editing it.
                editBuilder.AddAttribute(15, "ValuesChanged", EventCallback.Factory.Create<IList<int?>>(this, value => FilterDto.SinglePointOfReviewIds = value));
                // Lets the typeahead identify the bound field within the edit context.
                editBuilder.AddAttribute(16, "ValuesExpression", (Expression<Func<IList<int?>>>)(() => FilterDto.SinglePointOfReviewIds));
                editBuilder.AddAttribute(17, "NotFoundTemplate", (RenderFragment<string>)(notFoundContext => notFoundBuilder =>
                {
                    notFoundBuilder.AddContent(18, "Nothing Found");
                }));
                editBuilder.AddAttribute(19, "SelectedTemplate", (RenderFragment<int?>)(selected => selectedBuilder =>
                {
                    // Finds the option whose Value equals the selected id; Single requires exactly
                    // one match and throws otherwise, so each selected id must appear once in the
                    // list. With ListsDto null the ?. chain yields null and no text is added.
                    selectedBuilder.AddContent(20, ListsDto?.SinglePointOfReviews.Single(s => s.Value == selected).Text);
                }));
                editBuilder.AddAttribute(21, "ResultTemplate", (RenderFragment<SelectOptionDto<int>>)(resultDto => resultBuilder =>
                {
                    resultBuilder.AddContent(22, resultDto.Text);
                }));
                editBuilder.CloseComponent();
            }));
            cardBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Filters synchronously but returns a completed Task because the typeahead's search delegate
    /// is asynchronous. Empty or null text returns every option, which fills the dropdown on focus.
    /// Otherwise the match is a case-insensitive substring test, so "nor" matches "North".
    /// </summary>
    private Task<IEnumerable<SelectOptionDto<int>>> SearchSinglePointOfReviews(string searchText)
    {
        // With no lists available, the typeahead gets an empty result instead of an error.
        if (ListsDto == null) return Task.FromResult(new List<SelectOptionDto<int>>().AsEnumerable());
        var query = ListsDto.SinglePointOfReviews.AsQueryable();

        if (!string.IsNullOrEmpty(searchText))
        {
            query = query.Where(w => w.Text.Contains(searchText, StringComparison.InvariantCultureIgnoreCase));
        }

        return Task.FromResult(query.AsEnumerable());
    }

    /// <summary>
    /// A null option maps to a null id, which is why the bound type is a nullable int.
    /// </summary>
    private int? SinglePointOfReviewsBindConverter(SelectOptionDto<int> dto)
    {
        return dto?.Value;
    }
}
