// Stands in for ModalOptions and ModalPosition of the Blazored.Modal library.
namespace Blazored.Modal;

/// <summary>How a dialog shown through <see cref="Services.IModalService"/> is presented.</summary>
public class ModalOptions
{
    /// <summary>The dialog draws its own chrome. Every caller sets it; the host draws nothing around a dialog.</summary>
    public bool UseCustomLayout { get; set; }

    /// <summary>Set by callers; the host draws no overlay, so nothing reads it.</summary>
    public bool DisableBackgroundCancel { get; set; }

    public ModalPosition Position { get; set; }
}

public enum ModalPosition
{
    Middle
}
