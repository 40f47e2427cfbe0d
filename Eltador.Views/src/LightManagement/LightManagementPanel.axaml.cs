/*
 * Resolves the scene, key input, keyboard, project settings and light management services from the
 * Autofac container, binds a routed edit command, and keeps the scene's drag-selection flag in
 * step with Shift from three input sources. Editing opens at most one editor window at a time;
 * while it is open, scene interaction is off and a style class is set, and both are undone when
 * the window closes. Preset selection is coordinated between two lists and a toggle. When detached
 * from the visual tree, the panel may queue a prompt offering a switch to CAD defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.SceneModel;
using Eltador.Views.RendererInput;
using Eltador.ViewModels;
using Eltador.ViewModels.LightManagement;

namespace Eltador.Views.LightManagement;

public partial class LightManagementPanel : UserControl {
    public static RoutedCommand EditLightsCommand { get; }

    static LightManagementPanel()
    {
        EditLightsCommand = new RoutedCommand("EditLights");
    }

    private LightManagementViewModel ViewModel => (LightManagementViewModel)DataContext!;
    /// <summary>
    /// Because the edit command turns scene interaction off, this is false for as long as an editor
    /// window is open.
    /// </summary>
    private bool AllowDragSelection => _scene.IsInteractionEnabled && _scene.CadWorld.ShowLightIcons && !ViewModel.IsReadOnly;

    public LightManagementPanel() {
        _scene = AvaloniaContext.Current.Resolve<EltadorScene>();
        _keyInputHandler = AvaloniaContext.Current.Resolve<KeyInputHandler>();
        _keyboard = AvaloniaContext.Current.Resolve<IEltadorKeyboard>();
        _projectSettings = AvaloniaContext.Current.Resolve<IProjectSettings>();
        _lightManagement = AvaloniaContext.Current.Resolve<ILightManagement>();
        var viewModel = AvaloniaContext.Current.Resolve<LightManagementViewModel>();

        var applicationState = AvaloniaContext.Current.Resolve<IApplicationState>();
        // Every WeakEventHandler.Build call below gets this lifetime along with a lambda that
        // removes the handler from its event.
        _applicationStateLifetime = applicationState.CurrentModeSubscriptionLifetime;

        RoutedCommand.GetCommandBindings(this).Add(new CommandBinding(
            EditLightsCommand,
            EditLightsCommandExecuted,
            EditLightsCommandCanExecute));

        // Event handlers.
        applicationState.GuiModeChanging += WeakEventHandler.Build<GuiModeChangingEventArgs>(OnGuiModeChanging, _applicationStateLifetime, _ => applicationState.GuiModeChanging -= _);

        // KeyDown and KeyUp share one handler, because it reads Shift state from the keyboard
        // service rather than from the event direction.
        _keyInputHandler.KeyDown += WeakEventHandler.Build<KeyInputEventArgs>(KeyInputHandler_OnKeyChanged, _applicationStateLifetime, _ => _keyInputHandler.KeyDown -= _);
        _keyInputHandler.KeyUp += WeakEventHandler.Build<KeyInputEventArgs>(KeyInputHandler_OnKeyChanged, _applicationStateLifetime, _ => _keyInputHandler.KeyUp -= _);
        _scene.DragSelectionStarted += WeakEventHandler.Build<DragSelectionEventArgs>(OnDragSelectStarted, _applicationStateLifetime, _ => _scene.DragSelectionStarted -= _);

        // ViewModel casts DataContext, so every handler that reads ViewModel depends on this
        // assignment.
        DataContext = viewModel;

        InitializeComponent();
    }

    /// <summary>
    /// _ownerWindow is updated on each load and used by the detach prompt.
    /// </summary>
    private EltadorWindow? _ownerWindow;
    /// <summary>
    /// Remembers which window already has pointer and key handlers, so a reload into the same
    /// window does not subscribe a second time.
    /// </summary>
    private EltadorWindow? _handlerWindow;

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);

        var window = EltadorWindow.GetWindow(this);
        _ownerWindow = window;
        if (window is not null && !ReferenceEquals(window, _handlerWindow))
        {
            _handlerWindow = window;
            window.PointerMoved += WeakEventHandler.Build<PointerEventArgs>(Renderer_MouseMove, _applicationStateLifetime, handler => window.PointerMoved -= handler);
            window.KeyUp += WeakEventHandler.Build<KeyEventArgs>(Window_KeyChanged, _applicationStateLifetime, handler => window.KeyUp -= handler);
            window.KeyDown += WeakEventHandler.Build<KeyEventArgs>(Window_KeyChanged, _applicationStateLifetime, handler => window.KeyDown -= handler);
        }
    }

    private void EditLightsCommandExecuted(object? sender, ExecutedRoutedEventArgs e) {
        // A single LightViewModel becomes a one-element collection, any enumerable is used as is,
        // and any other parameter gives null, so the command does nothing.
        var viewModels = e.Parameter switch {
            LightViewModel vm => [vm],
            IEnumerable<LightViewModel> vms => vms,
            _ => null,
        };
        // Also returns while an editor is already open, which keeps the editor count at one.
        if (viewModels is null || _editWindow is not null)
            return;

        // ToArray fixes the set of lights, and editorViewModel.Count supplies the number shown in
        // the title.
        var editorViewModel = new LightEditorViewModel(_lightManagement, viewModels.ToArray());
        var editor = new LightEditorView { DataContext = editorViewModel };
        var ownerWindow = EltadorWindow.GetWindow(this)!;

        _editWindow = MessageBox.Create(
            ownerWindow,
            string.Format(Localization.LightManagement.EditLights_Title, editorViewModel.Count),
            editor,
            footer => footer
                .WithSaveButton(null, builder => builder.Customize(button => {
                    // The Save button is bound to HasChanges on the editor view model, so it stays
                    // disabled until something is edited.
                    button[!IsEnabledProperty] = new Binding(nameof(editorViewModel.HasChanges)) {
                        Source = editorViewModel,
                    };
                    button.Click += (_, _) => editorViewModel.Save();
                }))
                .WithCancelButton());

        _editWindow.Focusable = true;
        _editWindow.SizeToContent = SizeToContent.Height;
        _editWindow.Closed += OnClosed;

        Classes.Add(IsEditingLightsClass);

        // Scene input is blocked while the editor is shown.
        _scene.IsInteractionEnabled = false;
        _editWindow.Show(ownerWindow);
        return;

        // Runs however the window closes (save, cancel or a GUI mode change). It clears
        // _editWindow so a later edit can open, drops the style class, disposes the editor view
        // model and re-enables the scene.
        void OnClosed(object? s2, EventArgs e2) {
            _editWindow.Closed -= OnClosed;
            _editWindow = null;
            Classes.Remove(IsEditingLightsClass);

            editorViewModel.Dispose();

            _scene.IsInteractionEnabled = true;
        }
    }

    /// <summary>
    /// An empty enumerable cannot execute, even though the execute handler itself would accept one.
    /// </summary>
    private void EditLightsCommandCanExecute(object? sender, CanExecuteRoutedEventArgs e) =>
        e.CanExecute = e.Parameter is LightViewModel ||
            e.Parameter is IEnumerable<LightViewModel> vms && vms.Any();

    /// <summary>
    /// Closing the window here still goes through the OnClosed cleanup.
    /// </summary>
    private void OnGuiModeChanging(object? sender, GuiModeChangingEventArgs e) => _editWindow?.Close();

    private void OnPresetSelectionChanged(object? sender, SelectionChangedEventArgs e) {
        // A change from CadDefaultsList unchecks the toggle and goes on to the checks below.
        // Changes from any source other than the two lists are ignored.
        if (e.Source == CadDefaultsList)
            PresetToggle.IsChecked = false;
        else if (e.Source != PresetsList)
            return;

        // When exactly one saved preset (one whose IsNew is not true) is deselected and nothing is
        // left selected, the toggle is unchecked and the selection stays empty.
        if ((e.RemovedItems.Count == 1 && e.RemovedItems[0] is LightPresetViewModel { IsNew: not true } && PresetsList.SelectedItem is null)) {
            PresetToggle.IsChecked = false;
            return;
        }

        // Otherwise an empty selection is restored to the view model's SelectedPreset.
        // SetCurrentValue does this without replacing the property's binding.
        if (PresetsList.SelectedItem is null) {
            var preset = ViewModel.SelectedPreset;
            if (preset is not null)
                PresetsList.SetCurrentValue(SelectingItemsControl.SelectedItemProperty, preset);
        }
    }

    /// <summary>
    /// IndexOf gives -1 when the preset is not in the list, which leaves nothing selected.
    /// </summary>
    private void OnPresetsListLoaded(object? sender, RoutedEventArgs e) =>
        PresetsList.SelectedIndex = PresetsList.Items.IndexOf(ViewModel.SelectedPreset);

    private void OnCadDefaultsListLoaded(object? sender, RoutedEventArgs e) {
        // Removing the handler before adding it means repeated Loaded events attach it only once.
        CadDefaultsList.SelectionChanged -= OnPresetSelectionChanged;
        CadDefaultsList.SelectionChanged += OnPresetSelectionChanged;
    }

    /// <summary>
    /// Makes EditLightsCommand run its CanExecute check again against the new selection.
    /// </summary>
    private void OnLightSelectionChanged(object? sender, SelectionChangedEventArgs e) => RoutedCommand.InvalidateRequerySuggested();

    private void OnDragSelectStarted(object? sender, DragSelectionEventArgs e)
    {
        // Each drag gets its own observer, which resets the flag when the drag completes.
        e.Subscribe(new DragSelectObserver(this));
    }

    private void KeyInputHandler_OnKeyChanged(object? sender, KeyInputEventArgs e)
    {
        if (e.Key is PhysicalKey.ShiftLeft or PhysicalKey.ShiftRight)
        {
            // Once a drag is in progress it stays enabled even after Shift is released.
            _scene.IsDragSelectionEnabled = AllowDragSelection && (_scene.IsDragSelectionInProgress || _keyboard.IsShiftPressed);
        }
    }

    private void Renderer_MouseMove(object? sender, PointerEventArgs e)
    {
        // Posted to the UI thread. The lambda reads the modifiers from the captured event
        // arguments.
        Dispatcher.UIThread.InvokeAsync(() => {
            _scene.IsDragSelectionEnabled = AllowDragSelection && (_scene.IsDragSelectionInProgress || e.KeyModifiers.HasFlag(KeyModifiers.Shift));
        });
    }

    private void Window_KeyChanged(object? sender, KeyEventArgs e)
    {
        if (e.Key is Key.LeftShift or Key.RightShift)
        {
            _scene.IsDragSelectionEnabled = AllowDragSelection && (_scene.IsDragSelectionInProgress || e.KeyModifiers.HasFlag(KeyModifiers.Shift));
        }
    }

    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        base.OnDetachedFromVisualTree(e);

        var vm = ViewModel;
        // Prompts only for an editable panel with no temporary preset, with the prompt setting on,
        // and only if the panel was loaded into a window.
        if (vm is { IsReadOnly: false, HasTemporaryPreset: false }
            && _projectSettings.LightPresetClosePromptEnabled
            && _ownerWindow is not null)
        {
            // Read before the deferred call runs; with no selected preset the name is empty.
            var presetName = vm.SelectedPreset?.Name ?? string.Empty;
            Dispatcher.UIThread.InvokeAsync(async () =>
            {
                var result = await LightPresetNotification.ShowAsync(
                    _ownerWindow,
                    string.Empty,
                    string.Format(Localization.LightManagement.ChangePresetNotification, presetName),
                    MessageBox.QuestionIcon);

                // Ticking the checkbox turns the setting off and saves it, so later detaches skip
                // the prompt.
                if (result.DontShowAgainChecked)
                {
                    _projectSettings.LightPresetClosePromptEnabled = false;
                    _projectSettings.Save();
                }

                // Only SwitchToCadDefaults changes the lights; any other choice leaves them as
                // they are.
                if (result.Choice == LightPresetCloseChoice.SwitchToCadDefaults)
                {
                    _lightManagement.ApplyDefaults();
                }
            });
        }
    }

    /// <summary>
    /// Only OnCompleted acts; the selected items passed to OnNext are not used.
    /// </summary>
    private sealed class DragSelectObserver : IObserver<IReadOnlyCollection<InteractiveSceneItem>> {
        private readonly LightManagementPanel _owner;

        public DragSelectObserver(LightManagementPanel owner)
        {
            _owner = owner;
        }
        public void OnCompleted()
        {
            // After a drag ends, drag selection is switched off unless Shift is still held or
            // another drag is in progress.
            if (!_owner._keyboard.IsShiftPressed && _owner._scene is { IsDragSelectionEnabled: true, IsDragSelectionInProgress: false } scene)
            {
                scene.IsDragSelectionEnabled = false;
            }
        }

        public void OnError(Exception error)
        { }

        public void OnNext(IReadOnlyCollection<InteractiveSceneItem> value)
        { }
    }
}
