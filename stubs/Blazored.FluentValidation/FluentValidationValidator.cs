// Stands in for the FluentValidationValidator component of the Blazored.FluentValidation library.
using System.Collections;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Blazored.FluentValidation;

/// <summary>
/// Placed in an EditForm: validates the form's model with the <c>IValidator&lt;model type&gt;</c>
/// from DI, synchronously, and files each failure under the field of the object that owns it.
/// Does nothing when no validator is registered for the model type.
/// </summary>
public class FluentValidationValidator : ComponentBase, IDisposable
{
    [CascadingParameter] private EditContext EditContext { get; set; }

    [Inject] private IServiceProvider ServiceProvider { get; set; }

    private IValidator validator;
    private ValidationMessageStore messages;

    protected override void OnInitialized()
    {
        validator = (IValidator)ServiceProvider.GetService(typeof(IValidator<>).MakeGenericType(EditContext.Model.GetType()));
        if (validator == null)
        {
            return;
        }

        messages = new ValidationMessageStore(EditContext);
        EditContext.OnValidationRequested += ValidationRequested;
        EditContext.OnFieldChanged += FieldChanged;
    }

    private void ValidationRequested(object sender, ValidationRequestedEventArgs e)
    {
        messages.Clear();
        foreach (var (field, message) in Failures())
        {
            messages.Add(field, message);
        }

        EditContext.NotifyValidationStateChanged();
    }

    /// <summary>Validates the whole model again but refreshes the messages of the changed field only.</summary>
    private void FieldChanged(object sender, FieldChangedEventArgs e)
    {
        messages.Clear(e.FieldIdentifier);
        foreach (var (field, message) in Failures().Where(f => f.Field.Equals(e.FieldIdentifier)))
        {
            messages.Add(field, message);
        }

        EditContext.NotifyValidationStateChanged();
    }

    private IEnumerable<(FieldIdentifier Field, string Message)> Failures()
    {
        var model = EditContext.Model;
        return validator.Validate(new ValidationContext<object>(model)).Errors
            .Select(failure => (ToField(model, failure.PropertyName), failure.ErrorMessage))
            .ToList();
    }

    /// <summary>
    /// Walks a path such as <c>ProposalDtos[0].RevisionName</c> down to the object holding the
    /// last property; a path that cannot be walked stays on the model.
    /// </summary>
    private static FieldIdentifier ToField(object model, string path)
    {
        var parts = path.Split('.');
        var owner = model;
        foreach (var part in parts[..^1])
        {
            owner = Step(owner, part);
            if (owner == null)
            {
                return new FieldIdentifier(model, path);
            }
        }

        return new FieldIdentifier(owner, PropertyName(parts[^1]));
    }

    private static object Step(object owner, string part)
    {
        var value = owner.GetType().GetProperty(PropertyName(part))?.GetValue(owner);
        var bracket = part.IndexOf('[');
        if (value != null && bracket >= 0)
        {
            value = ((IEnumerable)value).Cast<object>().ElementAt(int.Parse(part[(bracket + 1)..^1]));
        }

        return value;
    }

    private static string PropertyName(string part)
    {
        var bracket = part.IndexOf('[');
        return bracket < 0 ? part : part[..bracket];
    }

    public void Dispose()
    {
        EditContext.OnValidationRequested -= ValidationRequested;
        EditContext.OnFieldChanged -= FieldChanged;
    }
}
