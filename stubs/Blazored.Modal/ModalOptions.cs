// Stands in for ModalOptions and ModalPosition of the Blazored.Modal library.
namespace Blazored.Modal;

/// <summary>How a dialog shown through <see cref="Services.IModalService"/> is presented.</summary>
public class ModalOptions
{
    /// <summary>The host draws nothing around the dialog; the dialog draws its own chrome.</summary>
    public bool UseCustomLayout { get; set; }

    /// <summary>A click on the overlay does not cancel the dialog.</summary>
    public bool DisableBackgroundCancel { get; set; }

    public ModalPosition Position { get; set; }
}

public enum ModalPosition
{
    Middle
}
