/*
 * Defines the button and text roles, the text-box feature flags, and a static class of attached
 * properties that the theme reads. Its static constructor registers class handlers. Role values
 * become style classes, and feature flags toggle base-theme classes, context menus and a
 * select-all handler. A no-items message becomes an adorner over an empty items control, and
 * pointer moves over a tree view item set IsMouseOverHeader. The class can also pump the UI
 * dispatcher in a nested loop until a task ends, so synchronous code can wait on asynchronous UI
 * work.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;

namespace Eltador.AvaloniaTheme;

/// <summary>The role a button plays; the theme styles each (the <c>ButtonRole</c> style classes).</summary>
public enum ButtonRole
{
    Default,
    DefaultButton,
    StandardButton,
    Primary,
    Secondary,
    Cancel,
    Link,
    Text,
    Flat,
}

/// <summary>The role of a text; the theme styles each.</summary>
public enum TextRole
{
    Default,
    Header,
    Heading,
}

/// <summary>Extra behaviour a text box can have.</summary>
[Flags]
public enum TextBoxFeatures
{
    None = 0,
    ClearButton = 1,
    /// <summary>
    /// Clearable has the same value as ClearButton, so either name sets the clearButton class.
    /// </summary>
    Clearable = ClearButton,
    NoContextMenu = 2,
    RevealPassword = 4,
    SelectAllOnFocus = 8,
}

/// <summary>
/// Attached properties the theme reads (roles, features, messages, sizes) and application helpers.
/// </summary>
public static class EltadorApp
{
    public static readonly AttachedProperty<ButtonRole> ButtonRoleProperty =
        AvaloniaProperty.RegisterAttached<StyledElement, ButtonRole>("ButtonRole", typeof(EltadorApp));

    public static readonly AttachedProperty<TextRole> TextRoleProperty =
        AvaloniaProperty.RegisterAttached<StyledElement, TextRole>("TextRole", typeof(EltadorApp));

    public static readonly AttachedProperty<TextBoxFeatures> TextBoxFeaturesProperty =
        AvaloniaProperty.RegisterAttached<TextBox, TextBoxFeatures>("TextBoxFeatures", typeof(EltadorApp));

    public static readonly AttachedProperty<object?> NoItemsMessageProperty =
        AvaloniaProperty.RegisterAttached<Control, object?>("NoItemsMessage", typeof(EltadorApp));

    /// <summary>
    /// The default is NaN, not 0, so an unset header height can be told apart from a zero height.
    /// </summary>
    public static readonly AttachedProperty<double> HeaderHeightProperty =
        AvaloniaProperty.RegisterAttached<Control, double>("HeaderHeight", typeof(EltadorApp), double.NaN);

    public static readonly AttachedProperty<string?> UnitSymbolProperty =
        AvaloniaProperty.RegisterAttached<Control, string?>("UnitSymbol", typeof(EltadorApp));

    public static readonly AttachedProperty<bool> IsHighlightedProperty =
        AvaloniaProperty.RegisterAttached<Control, bool>("IsHighlighted", typeof(EltadorApp));

    public static readonly AttachedProperty<IBrush?> HighlightProperty =
        AvaloniaProperty.RegisterAttached<Control, IBrush?>("Highlight", typeof(EltadorApp));

    public static readonly AttachedProperty<IBrush?> PopupBackgroundProperty =
        AvaloniaProperty.RegisterAttached<Control, IBrush?>("PopupBackground", typeof(EltadorApp));

    /// <summary>Set on a tree view item while the pointer is over its header (not its children).</summary>
    public static readonly AttachedProperty<bool> IsMouseOverHeaderProperty =
        AvaloniaProperty.RegisterAttached<TreeViewItem, bool>("IsMouseOverHeader", typeof(EltadorApp));

    public static readonly AttachedProperty<Size?> IdealSizeProperty =
        AvaloniaProperty.RegisterAttached<Control, Size?>("IdealSize", typeof(EltadorApp));

    static EltadorApp()
    {
        // Class handlers fire for every element of the given type whenever the property changes,
        // so setting a property in code or markup is enough and no per-control wiring is needed.
        ButtonRoleProperty.Changed.AddClassHandler<StyledElement>((element, e) => SetRoleClass(element, e, "ButtonRole"));
        TextRoleProperty.Changed.AddClassHandler<StyledElement>((element, e) => SetRoleClass(element, e, "TextRole"));
        TextBoxFeaturesProperty.Changed.AddClassHandler<TextBox>(OnTextBoxFeaturesChanged);
        NoItemsMessageProperty.Changed.AddClassHandler<Control>(OnNoItemsMessageChanged);
        InputElement.PointerMovedEvent.AddClassHandler<TreeViewItem>(OnTreeViewItemPointer);
        InputElement.PointerExitedEvent.AddClassHandler<TreeViewItem>((item, _) => item.SetValue(IsMouseOverHeaderProperty, false));
    }

    public static ButtonRole GetButtonRole(StyledElement element) => element.GetValue(ButtonRoleProperty);
    public static void SetButtonRole(StyledElement element, ButtonRole value) => element.SetValue(ButtonRoleProperty, value);
    public static TextRole GetTextRole(StyledElement element) => element.GetValue(TextRoleProperty);
    public static void SetTextRole(StyledElement element, TextRole value) => element.SetValue(TextRoleProperty, value);
    public static TextBoxFeatures GetTextBoxFeatures(TextBox element) => element.GetValue(TextBoxFeaturesProperty);
    public static void SetTextBoxFeatures(TextBox element, TextBoxFeatures value) => element.SetValue(TextBoxFeaturesProperty, value);
    public static object? GetNoItemsMessage(Control element) => element.GetValue(NoItemsMessageProperty);
    public static void SetNoItemsMessage(Control element, object? value) => element.SetValue(NoItemsMessageProperty, value);
    public static double GetHeaderHeight(Control element) => element.GetValue(HeaderHeightProperty);
    public static void SetHeaderHeight(Control element, double value) => element.SetValue(HeaderHeightProperty, value);
    public static string? GetUnitSymbol(Control element) => element.GetValue(UnitSymbolProperty);
    public static void SetUnitSymbol(Control element, string? value) => element.SetValue(UnitSymbolProperty, value);
    public static bool GetIsHighlighted(Control element) => element.GetValue(IsHighlightedProperty);
    public static void SetIsHighlighted(Control element, bool value) => element.SetValue(IsHighlightedProperty, value);
    public static IBrush? GetHighlight(Control element) => element.GetValue(HighlightProperty);
    public static void SetHighlight(Control element, IBrush? value) => element.SetValue(HighlightProperty, value);
    public static IBrush? GetPopupBackground(Control element) => element.GetValue(PopupBackgroundProperty);
    public static void SetPopupBackground(Control element, IBrush? value) => element.SetValue(PopupBackgroundProperty, value);
    public static bool GetIsMouseOverHeader(TreeViewItem element) => element.GetValue(IsMouseOverHeaderProperty);
    public static Size? GetIdealSize(Control element) => element.GetValue(IdealSizeProperty);
    public static void SetIdealSize(Control element, Size? value) => element.SetValue(IdealSizeProperty, value);

    /// <summary>Runs the UI dispatcher (a nested loop) until <paramref name="task"/> has completed, then rethrows its fault.</summary>
    public static void RunDispatcherUntilTaskCompletes(Task task)
    {
        // An already completed task skips the nested loop and goes straight to rethrowing its
        // outcome.
        if (!task.IsCompleted)
        {
            using var done = new CancellationTokenSource();
            // The continuation runs on the default scheduler, not the UI thread, so it can cancel
            // the token while the UI thread is inside MainLoop; the cancelled token makes MainLoop
            // return.
            task.ContinueWith(_ => done.Cancel(), TaskScheduler.Default);
            Dispatcher.UIThread.MainLoop(done.Token);
        }

        // GetResult rethrows the task's exception itself rather than an AggregateException.
        task.GetAwaiter().GetResult();
    }

    public static T RunDispatcherUntilTaskCompletes<T>(Task<T> task)
    {
        RunDispatcherUntilTaskCompletes((Task)task);
        // The task has completed and any fault has already been thrown above, so Result returns at
        // once without blocking.
        return task.Result;
    }

    /// <summary>
    /// The old class is removed and the new one added, so an element carries only its current
    /// role's class. For example, changing from Primary to Link removes ButtonRole_Primary and adds
    /// ButtonRole_Link. Removing a class that isn't present does nothing.
    /// </summary>
    private static void SetRoleClass(StyledElement element, AvaloniaPropertyChangedEventArgs e, string prefix)
    {
        if (e.OldValue is not null)
        {
            element.Classes.Remove(prefix + "_" + e.OldValue);
        }

        if (e.NewValue is not null)
        {
            element.Classes.Add(prefix + "_" + e.NewValue);
        }
    }

    /// <summary>The features map onto the base theme's text-box classes and behaviour.</summary>
    private static void OnTextBoxFeaturesChanged(TextBox textBox, AvaloniaPropertyChangedEventArgs e)
    {
        // The flags are a value type, so NewValue is never null. Every class is recomputed from
        // the whole new flag set, so clearing a flag also removes its class.
        var features = (TextBoxFeatures)e.NewValue!;
        textBox.Classes.Set("clearButton", features.HasFlag(TextBoxFeatures.ClearButton));
        textBox.Classes.Set("revealPasswordButton", features.HasFlag(TextBoxFeatures.RevealPassword));
        // Clearing this flag later does not bring the context menus back.
        if (features.HasFlag(TextBoxFeatures.NoContextMenu))
        {
            textBox.ContextFlyout = null;
            textBox.ContextMenu = null;
        }

        // Unsubscribing first keeps at most one SelectAllOnFocus handler, however many times the
        // features are set. Removing a handler that isn't attached does nothing.
        textBox.GotFocus -= SelectAllOnFocus;
        if (features.HasFlag(TextBoxFeatures.SelectAllOnFocus))
        {
            textBox.GotFocus += SelectAllOnFocus;
        }
    }

    private static void SelectAllOnFocus(object? sender, Avalonia.Input.GotFocusEventArgs e) => (sender as TextBox)?.SelectAll();

    /// <summary>An items control with a message shows it over itself while it has no items.</summary>
    private static void OnNoItemsMessageChanged(Control control, AvaloniaPropertyChangedEventArgs e)
    {
        // On controls that are not items controls, the message is stored but has no effect.
        if (control is not ItemsControl items)
        {
            return;
        }

        // Handlers are added only when the old value was null. Changing one message to another
        // therefore reuses the handlers that are already attached.
        if (e.OldValue is null)
        {
            items.PropertyChanged += (_, change) =>
            {
                // ItemCount changes as items are added or removed, so the message shows and hides
                // with the item count.
                if (change.Property == ItemsControl.ItemCountProperty)
                {
                    UpdateNoItemsMessage(items);
                }
            };
            // The adorner layer is found through the visual tree, so the adorner is applied again
            // each time the control is attached.
            items.AttachedToVisualTree += (_, _) => UpdateNoItemsMessage(items);
        }

        // Applies the message to the control's current item count right away, without waiting for
        // a change.
        UpdateNoItemsMessage(items);
    }

    private static void UpdateNoItemsMessage(ItemsControl items)
    {
        var message = GetNoItemsMessage(items);
        Control? adorner = null;
        // The adorner stays null when there is no message or there are items; setting a null
        // adorner removes any message being shown.
        if (message is not null && items.ItemCount == 0)
        {
            // A message that is a Control is shown as it is. Any other value becomes a new
            // centred, wrapping TextBlock with its ToString text, using the NoItemsMessageTheme
            // resource when one is found.
            adorner = message as Control ?? new TextBlock
            {
                Text = message.ToString(),
                TextWrapping = TextWrapping.Wrap,
                HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Center,
                VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center,
                Theme = items.TryFindResource("NoItemsMessageTheme", out var theme) ? theme as Avalonia.Styling.ControlTheme : null,
            };
        }

        // A message control that already has a parent somewhere other than this control's adorner
        // layer is left alone, because a control can't have two parents.
        if (adorner?.Parent is null || adorner.Parent == AdornerLayer.GetAdornerLayer(items))
        {
            AdornerLayer.SetAdorner(items, adorner);
        }
    }

    private static void OnTreeViewItemPointer(TreeViewItem item, PointerEventArgs e)
    {
        // Looks for the first descendant named PART_Header and falls back to the whole item.
        var header = item.GetVisualDescendants().OfType<Control>().FirstOrDefault(c => c.Name == "PART_Header") ?? item;
        var position = e.GetPosition(header);
        // The check uses the header's own coordinates. For example, with a 200×24 header, a
        // pointer at (50, 30) has Y > 24, so it counts as over the item's children, not its
        // header.
        var overHeader = position.X >= 0 && position.Y >= 0 && position.X <= header.Bounds.Width && position.Y <= header.Bounds.Height;
        item.SetValue(IsMouseOverHeaderProperty, overHeader);
    }
}
