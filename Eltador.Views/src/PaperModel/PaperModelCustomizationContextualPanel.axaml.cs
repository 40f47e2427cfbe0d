/*
 * Turns drag selection in the scene on while Shift is held and the select-target tool is active,
 * and off otherwise. Shift changes arrive from two sources: renderer key input, subscribed in the
 * constructor, and the host window's key events, subscribed in OnLoaded and removed in OnUnloaded.
 * All handlers are tied to the current mode's subscription lifetime. A change to the customization
 * state's HasChanges makes routed commands requery, so Apply is enabled only while there are
 * changes.
 */
using Autofac;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Eltador.AvaloniaTheme;
using Eltador.Settings;
using Eltador.ViewModels;
using Eltador.ViewModels.PaperModel;
using Eltador.ViewModels.Settings;
using Eltador.Views.RendererInput;
using System.ComponentModel;

namespace Eltador.Views.PaperModel;

public partial class PaperModelCustomizationContextualPanel : UserControl
{
	public static readonly RoutedCommand ApplyChangesCommand = new("ApplyChanges", null);
	public static readonly RoutedCommand DiscardChangesCommand = new("DiscardChanges", null);

	private readonly IApplicationState _applicationState;
	private readonly PaperModelCustomizationState _customizationState;
	private readonly ILifetimeScope _applicationStateLifetime;
	private readonly KeyInputHandler _keyInputHandler;
	private readonly IEltadorKeyboard _keyboard;
	private readonly EltadorScene _scene;
	private readonly ILogger _logger;
	/// <summary>
	/// Set only when OnLoaded finds a window; calling it removes the two window key handlers added
	/// there.
	/// </summary>
	private Action? _detachWindowKeyHandlers;

	public PaperModelCustomizationContextualPanel()
	{
		InitializeComponent();

		AvaloniaContext.Current.Resolve(out _applicationState);
		AvaloniaContext.Current.Resolve(out _customizationState);
		AvaloniaContext.Current.Resolve(out _keyInputHandler);
		AvaloniaContext.Current.Resolve(out _keyboard);
		AvaloniaContext.Current.Resolve(out _scene);
		AvaloniaContext.Current.Resolve(out _logger);

		var applicationState = AvaloniaContext.Current.Resolve<IApplicationState>();
		// Every weak handler below gets this lifetime, so its subscription ends with the current
		// mode.
		_applicationStateLifetime = applicationState.CurrentModeSubscriptionLifetime;

		// Only changes to HasChanges reach the handler.
		_customizationState.AddHandler(OnHasChangesPropertyChanged, _applicationStateLifetime, nameof(PaperModelCustomizationState.HasChanges));
		// Both key down and key up re-evaluate, so releasing Shift turns drag selection off again.
		_keyInputHandler.KeyDown += WeakEventHandler.Build<KeyInputEventArgs>(OnRendererKeyChanged, _applicationStateLifetime, eventHandler => _keyInputHandler.KeyDown -= eventHandler);
		_keyInputHandler.KeyUp += WeakEventHandler.Build<KeyInputEventArgs>(OnRendererKeyChanged, _applicationStateLifetime, eventHandler => _keyInputHandler.KeyUp -= eventHandler);
	}

	protected override void OnLoaded(RoutedEventArgs eventArgs)
	{
		base.OnLoaded(eventArgs);

		var window = EltadorWindow.GetWindow(this);
		// With no window, nothing is attached and the detach action stays null, so OnUnloaded does
		// nothing.
		if (window is null)
		{
			return;
		}

		var keyDownHandler = WeakEventHandler.Build<KeyEventArgs>(OnWindowKeyChanged, _applicationStateLifetime, eventHandler => window.KeyDown -= eventHandler);
		var keyUpHandler = WeakEventHandler.Build<KeyEventArgs>(OnWindowKeyChanged, _applicationStateLifetime, eventHandler => window.KeyUp -= eventHandler);
		window.KeyDown += keyDownHandler;
		window.KeyUp += keyUpHandler;
		// Captures the same delegate instances that were added, so the -= calls match them.
		_detachWindowKeyHandlers = () =>
		{
			window.KeyDown -= keyDownHandler;
			window.KeyUp -= keyUpHandler;
		};
	}

	protected override void OnUnloaded(RoutedEventArgs eventArgs)
	{
		base.OnUnloaded(eventArgs);

		_detachWindowKeyHandlers?.Invoke();
		// Cleared so a later unload without a new load does not detach twice.
		_detachWindowKeyHandlers = null;
	}

	private void OnRendererKeyChanged(object? sender, KeyInputEventArgs eventArgs)
	{
		// Keys other than Shift are ignored.
		if (eventArgs.Key == PhysicalKey.ShiftLeft || eventArgs.Key == PhysicalKey.ShiftRight)
		{
			HandleDragSelectionKeyModifiers();
		}
	}

	private void OnWindowKeyChanged(object? sender, KeyEventArgs eventArgs)
	{
		if (eventArgs.Key == Key.LeftShift || eventArgs.Key == Key.RightShift)
		{
			HandleDragSelectionKeyModifiers();
		}
	}

	private void HandleDragSelectionKeyModifiers()
	{
		// Reads Shift from the keyboard service, not from the event, so both event sources give
		// the same result. With SelectTarget active and Shift held this is true; after Shift is
		// released, or with any other tool, it is false.
		_scene.IsDragSelectionEnabled = _scene.Assets.ActiveTool == ViewModels.RendererAssetLibrary.AssetInteractionTool.SelectTarget && _keyboard.IsShiftPressed;
	}

	private void OnHasChangesPropertyChanged(object? sender, PropertyChangedEventArgs eventArgs)
	{
		// Makes routed commands requery, so OnApplyChangesCanExecute runs again.
		RoutedCommand.InvalidateRequerySuggested(null);
	}

	private void OnApplyChangesCanExecute(object? sender, CanExecuteRoutedEventArgs eventArgs)
	{
		eventArgs.CanExecute = _customizationState.HasChanges;
	}
}
