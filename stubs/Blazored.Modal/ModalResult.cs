// Stands in for ModalResult of the Blazored.Modal library.
namespace Blazored.Modal.Services;

/// <summary>How a dialog ended: cancelled, or closed with optional data.</summary>
public class ModalResult
{
    private ModalResult(object data, bool cancelled)
    {
        Data = data;
        Cancelled = cancelled;
    }

    public object Data { get; }

    public bool Cancelled { get; }

    public static ModalResult Ok<T>(T data) => new(data, false);

    public static ModalResult Cancel() => new(null, true);
}
