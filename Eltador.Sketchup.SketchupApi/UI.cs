/*
 * The host's user interface: toolbars, commands, menus, message boxes and cursors.
 */
namespace Eltador.Sketchup.SketchupApi.UI;

/// <summary>
/// Handlers of ICommand.SetValidationProc set these flags to tell whether the command's item is
/// enabled and checked.
/// </summary>
public class CommandValidationProcEventArgs : EventArgs
{
    public bool IsEnabled { get; set; }
    public bool IsChecked { get; set; }
}

/// <summary>
/// Executed runs when the command is invoked. Both events are nullable and may have no handler.
/// </summary>
public interface ICommand
{
    string MenuText { get; set; }
    string StatusBarText { get; set; }
    string ToolTip { get; set; }
    string SmallIconPath { get; set; }
    string LargeIconPath { get; set; }
    event EventHandler? Executed;
    event EventHandler<CommandValidationProcEventArgs>? SetValidationProc;
}

public interface IToolbar
{
    bool IsVisible { get; }
    void AddItem(ICommand command);
    void AddSeparator();
    void Show();
    void Hide();
    void Restore();
}

/// <summary>
/// CreateCursor returns an int id, and SetCursor takes that id back.
/// </summary>
public interface ICursorUtility
{
    int CreateCursor(string cursorPath);
    void SetCursor(int cursorId);
}

public interface IUiFactory
{
    IToolbar CreateToolbar(string name);
    ICommand CreateCommand(string menuText);
    Sketchup.IMenu GetMenu(string name);
    int CreateMessagebox(string message);
    /// <summary>
    /// Each registered handler receives the context menu to add its items to.
    /// </summary>
    void AddContextMenuHandler(Action<Sketchup.IMenu> handler);
}
