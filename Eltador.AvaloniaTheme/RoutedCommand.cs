using System.Windows.Input;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Avalonia.VisualTree;

namespace Eltador.AvaloniaTheme;

/// <summary>
/// A command that does nothing itself: executing it routes from a target element up the tree to
/// the first <see cref="CommandBinding"/> for it (class bindings first, then the element's own),
/// which decides whether it can run and runs it.
/// </summary>
public class RoutedCommand : ICommand
{
    public static readonly AttachedProperty<ICommand?> CommandProperty =
        AvaloniaProperty.RegisterAttached<RoutedCommand, Interactive, ICommand?>("Command");

    public static readonly AttachedProperty<AvaloniaList<CommandBinding>?> CommandBindingsProperty =
        AvaloniaProperty.RegisterAttached<RoutedCommand, Interactive, AvaloniaList<CommandBinding>?>("CommandBindings");

    public static readonly AttachedProperty<AvaloniaList<InputBinding>?> InputBindingsProperty =
        AvaloniaProperty.RegisterAttached<RoutedCommand, Interactive, AvaloniaList<InputBinding>?>("InputBindings");

    private static readonly List<(Type Type, CommandBinding Binding)> s_classBindings = new();
    private static readonly List<WeakReference<RoutedCommandSource>> s_sources = new();
    private static event EventHandler? s_requerySuggested;

    static RoutedCommand()
    {
        CommandProperty.Changed.AddClassHandler<Interactive>(OnCommandChanged);

        // The commands' state is asked again when the focus or a list's selection moves in a window.
        InputElement.GotFocusEvent.AddClassHandler<TopLevel>((_, _) => InvalidateRequerySuggested(), RoutingStrategies.Bubble, true);
        SelectingItemsControl.SelectionChangedEvent.AddClassHandler<TopLevel>((_, _) => InvalidateRequerySuggested(), RoutingStrategies.Bubble, true);

        // A routed command given straight to a button or menu item routes from that element, as
        // the attached Command does.
        Button.CommandProperty.Changed.AddClassHandler<Button>((button, e) =>
        {
            if (e.NewValue is RoutedCommand routed)
            {
                button.SetCurrentValue(Button.CommandProperty, new RoutedCommandSource(routed, button));
            }
        });
        MenuItem.CommandProperty.Changed.AddClassHandler<MenuItem>((item, e) =>
        {
            if (e.NewValue is RoutedCommand routed)
            {
                item.SetCurrentValue(MenuItem.CommandProperty, new RoutedCommandSource(routed, item));
            }
        });
    }

    public RoutedCommand(string name, Type? ownerType = null)
    {
        Name = name;
        OwnerType = ownerType;
    }

    /// <summary>A command with the key gesture that invokes it where a window binds it (InputBindings).</summary>
    public RoutedCommand(string name, KeyGesture keyGesture, Type? ownerType = null) : this(name, ownerType)
    {
        KeyGesture = keyGesture;
    }

    public KeyGesture? KeyGesture { get; }

    /// <summary>Runs <paramref name="execute"/> for any target; it can always execute.</summary>
    public RoutedCommand(Action<object?> execute) : this(execute.Method.Name)
    {
        _execute = execute;
    }

    private readonly Action<object?>? _execute;

    public string Name { get; }

    public Type? OwnerType { get; }

    public event EventHandler? CanExecuteChanged
    {
        add => s_requerySuggested += value;
        remove => s_requerySuggested -= value;
    }

    public static ICommand? GetCommand(Interactive element) => element.GetValue(CommandProperty);

    public static void SetCommand(Interactive element, ICommand? command) => element.SetValue(CommandProperty, command);

    public static AvaloniaList<CommandBinding> GetCommandBindings(Interactive element)
    {
        var bindings = element.GetValue(CommandBindingsProperty);
        if (bindings is null)
        {
            bindings = new AvaloniaList<CommandBinding>();
            element.SetValue(CommandBindingsProperty, bindings);
            // Asked once the element is built: bindings are added while its window's InitializeComponent runs.
            bindings.CollectionChanged += (_, _) => Dispatcher.UIThread.Post(() => InvalidateRequerySuggested(element));
        }

        return bindings;
    }

    public static void SetCommandBindings(Interactive element, AvaloniaList<CommandBinding>? bindings) =>
        element.SetValue(CommandBindingsProperty, bindings);

    public static AvaloniaList<InputBinding> GetInputBindings(Interactive element)
    {
        var bindings = element.GetValue(InputBindingsProperty);
        if (bindings is null)
        {
            bindings = new AvaloniaList<InputBinding>();
            element.SetValue(InputBindingsProperty, bindings);
            element.AddHandler(InputElement.KeyDownEvent, OnInputBindingKeyDown, RoutingStrategies.Bubble);
        }

        return bindings;
    }

    public static void SetInputBindings(Interactive element, AvaloniaList<InputBinding>? bindings) =>
        element.SetValue(InputBindingsProperty, bindings);

    /// <summary>Binds the command for every element of type <typeparamref name="T"/> (and its subclasses).</summary>
    public static void RegisterClassBinding<T>(CommandBinding binding) where T : Interactive
    {
        lock (s_classBindings)
        {
            s_classBindings.Add((typeof(T), binding));
        }
    }

    /// <summary>
    /// Asks every command source to query its command's state again. The argument (a top level,
    /// an element or a command) only names the cause; all sources are queried.
    /// </summary>
    public static void InvalidateRequerySuggested(object? scope = null)
    {
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.Post(() => InvalidateRequerySuggested(scope));
            return;
        }

        List<RoutedCommandSource> sources = new();
        lock (s_sources)
        {
            s_sources.RemoveAll(reference => !reference.TryGetTarget(out _));
            foreach (var reference in s_sources)
            {
                if (reference.TryGetTarget(out var source))
                {
                    sources.Add(source);
                }
            }
        }

        foreach (var source in sources)
        {
            source.RaiseCanExecuteChanged();
        }

        s_requerySuggested?.Invoke(null, EventArgs.Empty);
    }

    public bool CanExecute(object? parameter) => CanExecute(parameter, null);

    public void Execute(object? parameter) => Execute(parameter, null);

    /// <summary>Whether a binding on the route from <paramref name="target"/> (the focused element when null) lets it run.</summary>
    public bool CanExecute(object? parameter, IInputElement? target)
    {
        if (_execute is not null)
        {
            return true;
        }

        var source = target ?? FocusedElement();
        if (source is null)
        {
            return false;
        }

        var args = new CanExecuteRoutedEventArgs(this, parameter) { Source = source };
        foreach (var (element, binding) in BindingsOnRoute(source))
        {
            binding.RaiseCanExecute(element, args);
            if (args.Handled)
            {
                return args.CanExecute == true;
            }
        }

        return false;
    }

    /// <summary>
    /// Runs the first binding on the route from <paramref name="target"/> that can execute, and the
    /// further bindings of the same element for this command that can execute, in their order.
    /// </summary>
    public void Execute(object? parameter, IInputElement? target)
    {
        if (_execute is not null)
        {
            _execute(parameter);
            return;
        }

        var source = target ?? FocusedElement();
        if (source is null)
        {
            return;
        }

        Interactive? executedOn = null;
        foreach (var (element, binding) in BindingsOnRoute(source))
        {
            if (executedOn is not null && element != executedOn)
            {
                return;
            }

            if (!binding.HasExecuted)
            {
                continue;
            }

            var canExecute = new CanExecuteRoutedEventArgs(this, parameter) { Source = source };
            binding.RaiseCanExecute(element, canExecute);
            if (canExecute.CanExecute != true)
            {
                if (canExecute.Handled && executedOn is null)
                {
                    return;
                }

                continue;
            }

            var executed = new ExecutedRoutedEventArgs(this, parameter) { Source = source };
            binding.RaiseExecuted(element, executed);
            executedOn = element;
        }
    }

    public override string ToString() => Name;

    private IEnumerable<(Interactive Element, CommandBinding Binding)> BindingsOnRoute(IInputElement target)
    {
        for (var element = target as StyledElement; element is not null; element = RouteParent(element))
        {
            if (element is not Interactive interactive)
            {
                continue;
            }

            List<CommandBinding> classBindings;
            lock (s_classBindings)
            {
                classBindings = s_classBindings
                    .Where(entry => entry.Binding.Command == this && entry.Type.IsInstanceOfType(interactive))
                    .Select(entry => entry.Binding)
                    .ToList();
            }

            foreach (var binding in classBindings)
            {
                yield return (interactive, binding);
            }

            var own = interactive.GetValue(CommandBindingsProperty);
            if (own is null)
            {
                continue;
            }

            foreach (var binding in own.Where(b => b.Command == this).ToList())
            {
                yield return (interactive, binding);
            }
        }
    }

    private static StyledElement? RouteParent(StyledElement element) =>
        element.Parent
        ?? (element as Visual)?.GetVisualParent() as StyledElement
        ?? element.TemplatedParent as StyledElement
        ?? (element as PopupRoot)?.ParentTopLevel;

    private static IInputElement? FocusedElement()
    {
        var windows = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Windows;
        var active = windows?.FirstOrDefault(w => w.IsActive) ?? windows?.FirstOrDefault();
        return active?.FocusManager?.GetFocusedElement() ?? active;
    }

    private static void OnCommandChanged(Interactive element, AvaloniaPropertyChangedEventArgs e)
    {
        var command = e.NewValue as ICommand;
        ICommand? source = command is RoutedCommand routed ? new RoutedCommandSource(routed, element) : command;
        switch (element)
        {
            case Button button:
                button.Command = source;
                break;
            case MenuItem menuItem:
                menuItem.Command = source;
                break;
        }
    }

    private static void OnInputBindingKeyDown(object? sender, KeyEventArgs e)
    {
        if (sender is not Interactive element || element.GetValue(InputBindingsProperty) is not { } bindings)
        {
            return;
        }

        foreach (var binding in bindings.ToList())
        {
            if (binding.KeyGesture?.Matches(e) != true || binding.Command is null)
            {
                continue;
            }

            if (binding.Command is RoutedCommand routed)
            {
                if (routed.CanExecute(binding.CommandParameter, element as IInputElement))
                {
                    routed.Execute(binding.CommandParameter, element as IInputElement);
                    e.Handled = true;
                }
            }
            else if (binding.Command.CanExecute(binding.CommandParameter))
            {
                binding.Command.Execute(binding.CommandParameter);
                e.Handled = true;
            }

            if (e.Handled)
            {
                return;
            }
        }
    }

    internal static void Register(RoutedCommandSource source)
    {
        lock (s_sources)
        {
            s_sources.Add(new WeakReference<RoutedCommandSource>(source));
        }
    }
}

/// <summary>
/// The <see cref="ICommand"/> a button gets for an attached <see cref="RoutedCommand"/>: it routes
/// from that button, and re-queries when <see cref="RoutedCommand.InvalidateRequerySuggested"/> is
/// called or the button enters a tree.
/// </summary>
internal sealed class RoutedCommandSource : ICommand
{
    private readonly RoutedCommand _command;
    private readonly WeakReference<Interactive> _target;

    public RoutedCommandSource(RoutedCommand command, Interactive target)
    {
        _command = command;
        _target = new WeakReference<Interactive>(target);
        RoutedCommand.Register(this);
        if (target is Visual visual)
        {
            visual.AttachedToVisualTree += (_, _) => Dispatcher.UIThread.Post(RaiseCanExecuteChanged, DispatcherPriority.Loaded);
        }
    }

    public event EventHandler? CanExecuteChanged;

    public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// A button still being built (in its window's InitializeComponent) cannot run yet: the window's
    /// handlers may read what its constructor sets afterwards. It is asked again once in its tree.
    /// </summary>
    public bool CanExecute(object? parameter) =>
        _target.TryGetTarget(out var target) && target is not StyledElement { IsInitialized: false } &&
        _command.CanExecute(parameter, target as IInputElement);

    public void Execute(object? parameter)
    {
        if (_target.TryGetTarget(out var target))
        {
            _command.Execute(parameter, target as IInputElement);
        }
    }
}
