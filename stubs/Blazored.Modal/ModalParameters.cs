// Stands in for ModalParameters of the Blazored.Modal library.
namespace Blazored.Modal;

/// <summary>Values handed to the shown dialog's [Parameter] properties, by name.</summary>
public class ModalParameters
{
    internal Dictionary<string, object> Values { get; } = new();

    public void Add(string parameterName, object value) => Values[parameterName] = value;
}
