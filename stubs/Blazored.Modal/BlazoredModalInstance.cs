// Stands in for BlazoredModalInstance and IModalReference of the Blazored.Modal library.
using Blazored.Modal.Services;

namespace Blazored.Modal;

/// <summary>What the opener holds: the task that completes when the dialog ends.</summary>
public interface IModalReference
{
    Task<ModalResult> Result { get; }
}

/// <summary>One open dialog. The host cascades it into the dialog, which closes itself through it.</summary>
public class BlazoredModalInstance : IModalReference
{
    private readonly ModalService service;
    private readonly TaskCompletionSource<ModalResult> result = new();

    internal BlazoredModalInstance(ModalService service, Type componentType, string title, ModalParameters parameters, ModalOptions options)
    {
        this.service = service;
        ComponentType = componentType;
        Title = title;
        Parameters = parameters.Values;
        Options = options;
    }

    internal Type ComponentType { get; }

    internal IDictionary<string, object> Parameters { get; }

    internal ModalOptions Options { get; }

    public string Title { get; }

    public Task<ModalResult> Result => result.Task;

    public Task CloseAsync() => CloseAsync(ModalResult.Ok<object>(null));

    /// <summary>Removes the dialog from the host, then completes <see cref="Result"/>.</summary>
    public Task CloseAsync(ModalResult modalResult)
    {
        service.Remove(this);
        result.TrySetResult(modalResult);
        return Task.CompletedTask;
    }

    public Task CancelAsync() => CloseAsync(ModalResult.Cancel());
}
