/*
 * Holds a GUI mode and whether it is available, both fixed at construction.
 */
namespace Eltador.ViewModels;

public partial class GuiModeAvailabilityChangedEventArgs(GuiMode mode, bool isAvailable) : EventArgs
{
    public GuiMode Mode { get; } = mode;
    public bool IsAvailable { get; } = isAvailable;
}
