/*
 * Holds the new and old GUI mode of a change, both fixed at construction.
 */
namespace Eltador.ViewModels;

public partial class GuiModeChangedEventArgs(GuiMode newMode, GuiMode oldMode) : EventArgs
{
    public GuiMode NewMode { get; } = newMode;
    public GuiMode OldMode { get; } = oldMode;
}
