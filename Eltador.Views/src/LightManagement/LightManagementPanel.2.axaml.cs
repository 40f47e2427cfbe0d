using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Autofac;
using Eltador.AvaloniaTheme;
using Eltador.Localization;
using Eltador.SceneModel;
using Eltador.ViewModels;
using Eltador.Views.RendererInput;
using Eltador.ViewModels.LightManagement;
using Avalonia.Controls.Primitives;
using System;
using Eltador;

namespace Eltador.Views.LightManagement;
public partial class LightManagementPanel : UserControl
{
	public static readonly RoutedCommand EditLightsCommand;

	private object? _windowWithHandlers;

	public LightManagementPanel()
	{
		AvaloniaContext.Current.Resolve(out _scene);
		AvaloniaContext.Current.Resolve(out _keyInputHandler);
		AvaloniaContext.Current.Resolve(out _keyboard);
		AvaloniaContext.Current.Resolve(out LightManagementViewModel viewModel);
		RoutedCommand.GetCommandBindings(this).Add(new CommandBinding(EditLightsCommand, EditLights, CanEditLights));
		var applicationState = AvaloniaContext.Current.Resolve<IApplicationState>();
		_applicationStateLifetime = applicationState.CurrentModeSubscriptionLifetime;
		_keyInputHandler.KeyDown += WeakEventHandler.Build<KeyInputEventArgs>(KeyInputHandler_OnKeyChanged,
			_applicationStateLifetime, h => _keyInputHandler.KeyDown -= h);
		_keyInputHandler.KeyUp += WeakEventHandler.Build<KeyInputEventArgs>(KeyInputHandler_OnKeyChanged,
			_applicationStateLifetime, h => _keyInputHandler.KeyUp -= h);
		_scene.DragSelectionStarted += WeakEventHandler.Build<DragSelectionEventArgs>(OnDragSelectStarted,
			_applicationStateLifetime, h => _scene.DragSelectionStarted -= h);



		DataContext = viewModel;
		InitializeComponent();
	}

	protected override void OnLoaded(RoutedEventArgs e)
	{
		base.OnLoaded(e);

		_ownerWindow = EltadorWindow.GetWindow(this);
		var window = _ownerWindow;
		if (window != null && !ReferenceEquals(window, _windowWithHandlers))
		{
			_windowWithHandlers = window;
			window.PointerMoved += WeakEventHandler.Build<Avalonia.Input.PointerEventArgs>(Renderer_MouseMove,
				_applicationStateLifetime, h => window.PointerMoved -= h);
			window.KeyUp += WeakEventHandler.Build<KeyEventArgs>(Window_KeyChanged,
				_applicationStateLifetime, h => window.KeyUp -= h);
			window.KeyDown += WeakEventHandler.Build<KeyEventArgs>(Window_KeyChanged,
				_applicationStateLifetime, h => window.KeyDown -= h);
		}
	}

	private void EditLights(object? sender, ExecutedRoutedEventArgs e)
	{
		var lights = e.Parameter is LightViewModel lightVM 
			? [lightVM]
			: e.Parameter as IEnumerable<LightViewModel>;
		if (lights != null)
		{
			var viewModel = new LightEditorViewModel(lights.ToArray());
			var editorView = new LightEditorView { DataContext = viewModel };
			var ownerWindow = EltadorWindow.GetWindow(this);
			var dialogWindow = MessageBox.Create(ownerWindow, string.Format(Eltador.Localization.LightManagement.EditLights_Title, viewModel.Count), editorView, b => b
				.WithSaveButton()
				.WithCancelButton());
			dialogWindow.Focusable = true;
			dialogWindow.ShowDialog<object>(ownerWindow).ContinueWith(t =>
			{
				var result = t.Result;
				if (result is DialogResult d && d == DialogResult.Save)
				{
					Dispatcher.UIThread.Post(viewModel.Save);
				}
			}, TaskContinuationOptions.OnlyOnRanToCompletion);
		}
	}

	private void CanEditLights(object? sender, CanExecuteRoutedEventArgs e)
	{
		e.CanExecute = e.Parameter is LightViewModel ||
		               e.Parameter is IEnumerable<LightViewModel> lights && lights.Any();
	}

	private void OnPresetSelectionChanged(object? sender, SelectionChangedEventArgs e)
	{
		if (e.Source != PresetsList)
		{
			return;
		}
		//When a preset was added or removed, the selected preset is toggled off.
		if (e.RemovedItems.Count == 1 && e.RemovedItems[0] is LightPresetViewModel { IsNew: not true } && PresetsList.SelectedItem is null)
		{
			PresetToggle.IsChecked = false;
			return;
		}
		if (e.AddedItems.Count == 0 && PresetsList.SelectedItem == null)
		{
			// When a preset is unsaved and a new preset was created "Revert" gets triggered
			// which creates a selection change event resulting in no selection
			// which causes an additional selection change event setting back to the newly saved preset.
			if (((LightManagementViewModel)DataContext!).SelectedPreset is { } selectedPreset)
			{
				PresetsList.SetCurrentValue(ListBox.SelectedItemProperty, selectedPreset);
			}
		}
	}

	private void OnPresetsListLoaded(object? sender, RoutedEventArgs e)
	{
		PresetsList.SelectedIndex = PresetsList.Items.IndexOf(((LightManagementViewModel)DataContext!).SelectedPreset);
	}

	private void OnLightSelectionChanged(object? sender, SelectionChangedEventArgs e)
	{
		RoutedCommand.InvalidateRequerySuggested();
	}

	private void OnDragSelectStarted(object? sender, DragSelectionEventArgs e)
	{
		var dragSelectObserver = new DragSelectObserver(this);
#pragma warning disable CS0618
		e.Subscribe(dragSelectObserver);
#pragma warning restore CS0618
	}

	void KeyInputHandler_OnKeyChanged(object? sender, KeyInputEventArgs e)
	{
		if (e.Key is PhysicalKey.ShiftLeft or PhysicalKey.ShiftRight)
		{
			_scene.IsDragSelectionEnabled = (_scene.IsDragSelectionInProgress || _keyboard.IsShiftPressed) && _scene.CadWorld.ShowLightIcons;
		}
	}

	private void Renderer_MouseMove(object? sender, PointerEventArgs e)
	{
		Dispatcher.UIThread.InvokeAsync(() =>
		{
			_scene.IsDragSelectionEnabled = _scene.CadWorld.ShowLightIcons && (_scene.IsDragSelectionInProgress || e.KeyModifiers.HasFlag(KeyModifiers.Shift));
		});
	}

	private void Window_KeyChanged(object? sender, KeyEventArgs e)
	{
		if (e.Key is Key.LeftShift or Key.RightShift)
		{
			var isShiftDown = e.KeyModifiers.HasFlag(KeyModifiers.Shift);
			_scene.IsDragSelectionEnabled = _scene.CadWorld.ShowLightIcons && (_scene.IsDragSelectionInProgress || isShiftDown);
		}
	}

	private sealed partial class DragSelectObserver : IObserver<IReadOnlyCollection<InteractiveSceneItem>>
	{
		public DragSelectObserver(LightManagementPanel owner)
		{
			_owner = owner;
		}

		public void OnCompleted()
		{
			if (!_owner._keyboard.IsShiftPressed)
			{
				var scene = _owner._scene;
				if (scene is { IsDragSelectionEnabled: true, IsDragSelectionInProgress: false } )
				{
					scene.IsDragSelectionEnabled = false;
				}
			}
		}

		public void OnError(Exception error)
		{
		}

		public void OnNext(IReadOnlyCollection<InteractiveSceneItem> value)
		{
		}
	}

	[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.8.0")]
	[ExcludeFromCodeCoverage]
	public void InitializeComponent(bool loadXaml = true)
	{
		if (loadXaml)
		{
			AvaloniaXamlLoader.Load(this);
		}

		var nameScope = this.FindNameScope();
		this.Root = nameScope?.Find<UserControl>("Root");
		this.PresetToggle = nameScope?.Find<ToggleButton>("PresetToggle");
		this.Icon = nameScope?.Find<EltadorIcon>("Icon");
		this.PresetsList = nameScope?.Find<LightPresetListBox>("PresetsList");
		this.ImportProgressBar = nameScope?.Find<ProgressBar>("ImportProgressBar");
	}

	static LightManagementPanel()
	{
		EditLightsCommand = new RoutedCommand(nameof(EditLights));
	}
}
