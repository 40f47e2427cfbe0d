/*
 * Collects the buttons of a message box's footer and builds the footer control. Each standard With
 * method makes a button through CreateButton, whose Click handler closes the dialog window with
 * that button's result. It then lets a MessageBoxButtonBuilder adjust or drop the button and adds
 * it to the right-hand panel. Build is called after the caller has added its buttons: it returns a
 * footer set by WithPanel, or else a dock with the left row docked left and the right panel
 * filling the rest.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using Eltador.Localization;

namespace Eltador.AvaloniaTheme;

/// <summary>Adds the buttons of a message box; each closes <see cref="Window"/> with its result.</summary>
public class MessageBoxFooterBuilder
{
    /// <summary>
    /// Row for the buttons WithOrdinaryButton puts on the left; it appears only in the footer Build
    /// composes.
    /// </summary>
    private readonly StackPanel _left = new() { Orientation = Orientation.Horizontal, Spacing = 8 };
    /// <summary>
    /// Receives the buttons the With methods add. WithPanel replaces it, so buttons added before
    /// that call stay in the old panel, which Build no longer returns.
    /// </summary>
    private Panel _right = MessageBox.GetStyledButtonPanel();
    /// <summary>
    /// When set, Build returns this control as is instead of composing the left row and the right
    /// panel.
    /// </summary>
    private Control? _footer;

    public MessageBoxFooterBuilder(DialogWindow window)
    {
        Window = window;
    }

    public DialogWindow Window { get; }

    /// <summary>Puts the buttons added after this into <paramref name="panel"/>, and shows <paramref name="footer"/> (or the panel) as the footer.</summary>
    public MessageBoxFooterBuilder WithPanel(Panel panel, Control? footer = null)
    {
        _right = panel;
        // With no footer control given, the panel itself becomes the footer, so the left row is
        // not shown.
        _footer = footer ?? panel;
        return this;
    }

    /// <summary>
    /// OK is the default button, which Enter presses, and gets the primary role; without content it
    /// shows the localized OK text.
    /// </summary>
    public MessageBoxFooterBuilder WithOkButton(object? content = null, Action<MessageBoxButtonBuilder>? configure = null) =>
        WithButton(content ?? Miscellaneous.Generic_OK_Button, DialogResult.Ok, isDefault: true, isCancel: false, configure);

    /// <summary>
    /// Wraps the plain Button action in a button configurator, so callers can change the button
    /// without handling the builder.
    /// </summary>
    public MessageBoxFooterBuilder WithOkButton(Action<Button>? customize) =>
        WithOkButton(null, customize is null ? null : b => b.Customize(customize));

    public MessageBoxFooterBuilder WithCancelButton(object? content = null, Action<MessageBoxButtonBuilder>? configure = null) =>
        WithButton(content ?? Miscellaneous.Generic_Cancel_Button, DialogResult.Cancel, isDefault: false, isCancel: true, configure);

    public MessageBoxFooterBuilder WithSaveButton(object? content = null, Action<MessageBoxButtonBuilder>? configure = null) =>
        WithButton(content ?? Miscellaneous.Generic_Save_Button, DialogResult.Save, isDefault: true, isCancel: false, configure);

    public MessageBoxFooterBuilder WithDiscardButton(object? content = null, Action<MessageBoxButtonBuilder>? configure = null) =>
        WithButton(content ?? Miscellaneous.Generic_Discard_Button, DialogResult.Discard, isDefault: false, isCancel: false, configure);

    public MessageBoxFooterBuilder WithYesButton(object? content = null, Action<MessageBoxButtonBuilder>? configure = null) =>
        WithButton(content ?? Miscellaneous.Generic_Yes_Button, DialogResult.Yes, isDefault: true, isCancel: false, configure);

    /// <summary>
    /// No is the cancel button, so Escape closes a Yes/No box with No, while Yes is the default.
    /// </summary>
    public MessageBoxFooterBuilder WithNoButton(object? content = null, Action<MessageBoxButtonBuilder>? configure = null) =>
        WithButton(content ?? Miscellaneous.Generic_No_Button, DialogResult.No, isDefault: false, isCancel: true, configure);

    public MessageBoxFooterBuilder WithCloseButton(object? content = null, Action<MessageBoxButtonBuilder>? configure = null) =>
        WithButton(content ?? Miscellaneous.Generic_Close_Button, DialogResult.Close, isDefault: false, isCancel: true, configure);

    /// <summary>A plain button; <paramref name="leftSide"/> puts it at the footer's left.</summary>
    public MessageBoxFooterBuilder WithOrdinaryButton(object content, bool leftSide, bool isCancel, DialogResult result)
    {
        // Ordinary buttons are never default, so they always get the secondary role, and they
        // bypass the button builder, so they are always added.
        var button = CreateButton(content, result, isDefault: false, isCancel);
        (leftSide && _footer is null ? _left : _right).Children.Add(button);
        return this;
    }

    internal Control Build()
    {
        if (_footer is not null)
        {
            return _footer;
        }

        // The top margin is zero because the body above already has a margin of 16 on every side.
        var dock = new DockPanel { Margin = new Avalonia.Thickness(16, 0, 16, 16) };
        DockPanel.SetDock(_left, Dock.Left);
        dock.Children.Add(_left);
        // Added last and not docked, the right panel fills the remaining width, and its right
        // alignment keeps its buttons at the right edge.
        dock.Children.Add(_right);
        return dock;
    }

    private MessageBoxFooterBuilder WithButton(object content, DialogResult result, bool isDefault, bool isCancel, Action<MessageBoxButtonBuilder>? configure)
    {
        var button = CreateButton(content, result, isDefault, isCancel);
        var buttonBuilder = new MessageBoxButtonBuilder(button);
        // The configurator runs before the inclusion check, so a button that OnCondition(false)
        // excludes is dropped even if it was customized.
        configure?.Invoke(buttonBuilder);
        if (buttonBuilder.IsIncluded)
        {
            _right.Children.Add(button);
        }

        return this;
    }

    private Button CreateButton(object content, DialogResult result, bool isDefault, bool isCancel)
    {
        var button = new Button
        {
            Content = content,
            IsDefault = isDefault,
            IsCancel = isCancel,
            MinWidth = 80,
            HorizontalContentAlignment = HorizontalAlignment.Center,
        };
        EltadorApp.SetButtonRole(button, isDefault ? ButtonRole.Primary : ButtonRole.Secondary);
        // The handler captures result, so pressing, for example, the Save button closes the window
        // with DialogResult.Save.
        button.Click += (_, _) => Window.Close(result);
        return button;
    }
}

/// <summary>Adjusts one message-box button before it is added.</summary>
public class MessageBoxButtonBuilder
{
    public MessageBoxButtonBuilder(Button button)
    {
        Button = button;
    }

    public Button Button { get; }

    /// <summary>
    /// Starts true; each OnCondition call overwrites it, so the last call decides.
    /// </summary>
    internal bool IsIncluded { get; private set; } = true;

    public MessageBoxButtonBuilder Customize(Action<Button> customize)
    {
        // Runs at once on the button, before WithButton adds it to any panel.
        customize(Button);
        return this;
    }

    /// <summary>Leaves the button out when <paramref name="condition"/> is false.</summary>
    public MessageBoxButtonBuilder OnCondition(bool condition)
    {
        IsIncluded = condition;
        return this;
    }
}
