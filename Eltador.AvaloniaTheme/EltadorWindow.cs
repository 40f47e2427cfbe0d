using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Styling;
using Avalonia.VisualTree;

namespace Eltador.AvaloniaTheme;

/// <summary>
/// The product's window: themed, with a <see cref="ModalOperationPresenter"/> over its content that
/// blocks it while a <see cref="AvaloniaTheme.ModalOperation"/> is set on the window.
/// </summary>
public partial class EltadorWindow : Window
{
    public static readonly StyledProperty<EltadorTheme> EltadorThemeProperty =
        AvaloniaProperty.Register<EltadorWindow, EltadorTheme>(nameof(EltadorTheme));

    public static readonly AttachedProperty<ModalOperation?> ModalOperationProperty =
        AvaloniaTheme.ModalOperation.ModalOperationProperty.AddOwner<EltadorWindow>();

    public static readonly StyledProperty<bool> FadeInModalOperationProperty =
        AvaloniaProperty.Register<EltadorWindow, bool>(nameof(FadeInModalOperation), true);

    /// <summary>While false, the user can't close the window (code still can).</summary>
    public static readonly StyledProperty<bool> IsCloseButtonEnabledProperty =
        AvaloniaProperty.Register<EltadorWindow, bool>(nameof(IsCloseButtonEnabled), true);

    /// <summary>Set on an element whose content is shown only with a licence; the licence overlay reads it.</summary>
    public static readonly AttachedProperty<bool> IsWindowContentLicensedProperty =
        AvaloniaProperty.RegisterAttached<EltadorWindow, Visual, bool>("IsWindowContentLicensed", true, inherits: true);

    static EltadorWindow()
    {
        EltadorThemeProperty.Changed.AddClassHandler<EltadorWindow>((window, _) => window.ApplyEltadorTheme());
    }

    /// <summary>Windows derived from this one take its control theme.</summary>
    protected override Type StyleKeyOverride => typeof(EltadorWindow);

    public EltadorTheme EltadorTheme
    {
        get => GetValue(EltadorThemeProperty);
        set => SetValue(EltadorThemeProperty, value);
    }

    public ModalOperation? ModalOperation
    {
        get => GetValue(ModalOperationProperty);
        set => SetValue(ModalOperationProperty, value);
    }

    public bool FadeInModalOperation
    {
        get => GetValue(FadeInModalOperationProperty);
        set => SetValue(FadeInModalOperationProperty, value);
    }

    public bool IsCloseButtonEnabled
    {
        get => GetValue(IsCloseButtonEnabledProperty);
        set => SetValue(IsCloseButtonEnabledProperty, value);
    }

    /// <summary>Whether the window has closed.</summary>
    public bool IsClosed { get; private set; }

    /// <summary>The element's own command bindings (the same list as <see cref="RoutedCommand.GetCommandBindings"/>).</summary>
    public AvaloniaList<CommandBinding> CommandBindings => RoutedCommand.GetCommandBindings(this);

    /// <summary>Keeps the window above the others; a subclass may tie it to its state.</summary>
    public virtual bool KeepTopmost => Topmost;

    public static bool GetIsWindowContentLicensed(Visual element) => element.GetValue(IsWindowContentLicensedProperty);

    public static void SetIsWindowContentLicensed(Visual element, bool value) => element.SetValue(IsWindowContentLicensedProperty, value);

    /// <summary>The product window a visual is shown in; a popup's visual gives the window the popup belongs to.</summary>
    public static EltadorWindow? GetWindow(Visual? visual)
    {
        if (visual is null)
        {
            return null;
        }

        var topLevel = TopLevel.GetTopLevel(visual);
        while (topLevel is PopupRoot popupRoot)
        {
            topLevel = popupRoot.ParentTopLevel;
        }

        return (topLevel ?? visual.FindAncestorOfType<Window>(true)) as EltadorWindow;
    }

    public void ShowAndActivate()
    {
        if (!IsVisible)
        {
            Show();
        }

        ActivateAndRestore();
    }

    public void HideAndDeactivate()
    {
        Hide();
    }

    public void ActivateAndRestore()
    {
        if (WindowState == WindowState.Minimized)
        {
            WindowState = WindowState.Normal;
        }

        Activate();
    }

    /// <summary>Shows a message box with an OK button owned by this window.</summary>
    public Task<DialogResult> ShowMessageAsync(string title, string text) =>
        MessageBox.ShowAsync(this, title, text, footer => footer.WithOkButton());

    /// <summary>Shows a message box owned by this window with the footer the builder makes; the token closes it.</summary>
    public Task<DialogResult> ShowAsync(string title, object content, Action<MessageBoxFooterBuilder>? footer = null, Control? icon = null, string? helpTopic = null, CancellationToken cancellationToken = default) =>
        MessageBox.ShowAsync(this, title, content, footer, icon, helpTopic: helpTopic, cancellationToken: cancellationToken);

    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);
        Topmost = KeepTopmost || Topmost;
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        if (!IsCloseButtonEnabled && !e.IsProgrammatic)
        {
            e.Cancel = true;
        }

        base.OnClosing(e);
    }

    protected override void OnClosed(EventArgs e)
    {
        IsClosed = true;
        base.OnClosed(e);
    }

    private void ApplyEltadorTheme()
    {
        RequestedThemeVariant = EltadorTheme switch
        {
            EltadorTheme.Light or EltadorTheme.Classic => ThemeVariant.Light,
            EltadorTheme.Dark => ThemeVariant.Dark,
            _ => ThemeVariant.Default,
        };
    }
}
