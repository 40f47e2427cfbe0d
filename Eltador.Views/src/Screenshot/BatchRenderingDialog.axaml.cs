/*
 * Runs a modal dialog where the user picks CAD views and a rendering type. It closes with true
 * after storing the chosen type in the view model, or with false on cancel. A routed Render
 * command carries the rendering type as its parameter and is enabled from application and
 * migration state. Selection changes are debounced, then the selected views' cameras and linked
 * presets are checked to show or hide a projection warning. The dialog closes itself once the view
 * list becomes empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.BasicTypes;
using Eltador.Cad.Views;
using Eltador.EltadorSettings;
using static Eltador.EltadorSettings.Setting;
using Eltador.RendererApi;
using Eltador.ViewModels;
using Eltador.ViewModels.EltadorViews;
using Eltador.ViewModels.Screenshot;
using Eltador.ViewModels.UploadsMigration;
using Eltador.ViewModels.ViewManagement;

namespace Eltador.Views.Screenshot;

public partial class BatchRenderingDialog : AutoShrinkDialogWindow
{
    /// <summary>
    /// Serves as the DataContext, so XAML bindings and Render_Executed share one instance.
    /// </summary>
    private readonly BatchRenderingViewModel                  _batchRenderingViewModel;
    private readonly UploadsMigrationState                    _uploadsMigrationState;
    private readonly IApplicationState                        _applicationState;
    private readonly PerspectiveViewsProvider                 _perspectiveViewsProvider;
    private readonly IEltadorViewDataManager                  _eltadorViewDataManager;
    private readonly VisualSettingsManager                    _visualSettingsManager;
    /// <summary>
    /// Collapses bursts of selection changes into one HandleSelectionChangedAsync run.
    /// </summary>
    private readonly Debouncer                                _viewSelectionChangedDebouncer;
    /// <summary>
    /// Set only by the warning's close button; once true, later selection checks hide the warning
    /// without reading any cameras.
    /// </summary>
    private          bool                                     _isWarningDismissed;

    /// <summary>
    /// Its BatchRenderingType parameter picks the enablement rule and becomes the dialog's result
    /// type.
    /// </summary>
    public static RoutedCommand RenderCommand { get; } = new RoutedCommand("Render");

    public ViewSelectorViewModel                ViewSelectorViewModel => ViewSelectorControl.ViewModel;
    /// <summary>
    /// Null when the selector has no view list; otherwise the filter is lazy, so each enumeration
    /// reads the current IsSelected flags.
    /// </summary>
    public IEnumerable<ICadView>?               SelectedViews         => ViewSelectorViewModel.Views?.Where((view) => view.IsSelected).Select((view) => view.View);
    public BatchRenderingType                   BatchRenderingType    => _batchRenderingViewModel.BatchRenderingType;

    [Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", true)]
    public BatchRenderingDialog()
    {
        // Assigned before InitializeComponent so bindings created while loading the markup already
        // find the view model.
        DataContext = _batchRenderingViewModel = AvaloniaContext.Current.Resolve<BatchRenderingViewModel>();

        AvaloniaContext.Current.Resolve(out _uploadsMigrationState);
        AvaloniaContext.Current.Resolve(out _applicationState);
        AvaloniaContext.Current.Resolve(out _perspectiveViewsProvider);
        AvaloniaContext.Current.Resolve(out _eltadorViewDataManager);
        AvaloniaContext.Current.Resolve(out _visualSettingsManager);

        InitializeComponent(true);

        // The handler is dispatched to the UI thread before it touches WarningPart.
        _viewSelectionChangedDebouncer = new Debouncer(() => {
            Dispatcher.UIThread.InvokeAsync(HandleSelectionChangedAsync);
        }, 200);

        // A weak subscription keeps the selector's view model from holding this dialog alive.
        PropertyChangedWeakEventManager.AddHandler(ViewSelectorViewModel, OnViewsChanged, this, nameof(ViewSelectorViewModel.Views));
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060")]
    private void OnViewsChanged(object? sender, PropertyChangedEventArgs e)
    {
        // A null list does not match, because null compared with 0 is false; only an existing but
        // empty list closes the dialog.
        if (ViewSelectorViewModel.Views?.Count == 0)
        {
            Dispatcher.UIThread.InvokeAsync(Close);
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "NotAccessedField.Local")]
    private void Render_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        try
        {
            var renderingType         = (BatchRenderingType) e.Parameter!;
            // Any GUI mode other than Docked, Undocked and Deactivated counts as allowed.
            var isAllowedBuildingMode = _applicationState.GuiMode != GuiMode.Docked && _applicationState.GuiMode != GuiMode.Undocked && _applicationState.GuiMode != GuiMode.Deactivated;
            // True when at least one entry in the perspective lookup is true; an empty lookup
            // gives false and blocks Local and Cloud.
            var isWarningDismissed    = _perspectiveViewsProvider.ViewIsPerspectiveLookup.Values.Any(static (v) => v);

            // Example: Cloud while uploads are migrating gives false, and any type other than
            // Local or Cloud always passes this step.
            var canRender = renderingType switch
            {
                BatchRenderingType.Local or BatchRenderingType.Cloud => !_uploadsMigrationState.IsMigrating && isAllowedBuildingMode && isWarningDismissed,
                _                                                    => true
            };

            // Even an allowed type stays disabled until at least one view is selected.
            e.CanExecute = canRender && ViewSelectorViewModel.Views?.Any((v) => v.IsSelected) == true;
        }
        catch (Exception)
        {
            // ignored
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "NotAccessedField.Local")]
    private void Render_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        _batchRenderingViewModel.BatchRenderingType = (BatchRenderingType) e.Parameter!;
        // Closing with true tells the caller to read BatchRenderingType and SelectedViews.
        Close(true);
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060")]
    private void OpenRenderActionsMenu(object sender, RoutedEventArgs e)
    {
        RenderButton.ContextMenu?.Open(RenderButton);
        e.Handled = true;
    }


    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060")]
    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        Close(false);
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060")]
    private void RenderButton_ContextRequested(object sender, ContextRequestedEventArgs e)
    {
        // Swallows the default context-menu request, so the menu opens only through
        // OpenRenderActionsMenu.
        e.Handled = true;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060")]
    private void WarningCloseButton_OnClick(object sender, RoutedEventArgs e)
    {
        WarningPart.IsVisible = false;
        _isWarningDismissed   = true;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060")]
    private void Window_Closing(object sender, CancelEventArgs e)
    {
        WarningPart.IsVisible = false;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060")]
    private void ViewsList_SelectionChanged(object? sender, EventArgs e)
    {
        _viewSelectionChangedDebouncer.Debounce();
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060")]
    private async Task HandleSelectionChangedAsync()
    {
        if (_isWarningDismissed)
        {
            WarningPart.IsVisible = false;
            return;
        }

        var presetsWithParallelProjection = false;
        // Not reset per view, so a preset mode found on an earlier view stays in effect for later
        // views.
        ProjectionMode? projectionMode = null;

        foreach (var view in ViewSelectorViewModel.Views!)
        {
            if (!view.IsSelected)
            {
                continue;
            }

            var camera = await view.View.GetCameraAsync();
            var cameraParameters = camera.ToCameraParams();

            if (_eltadorViewDataManager.TryGetLinkedSettingsPresetSource(view.View, out PresetSettingsSource presetSource))
            {
                var preset = new PresetReference(presetSource.Identifier, presetSource.Name);

                // The preset's mode is used only if the linked preset passes the provider check,
                // resolves to settings, and those settings carry a ProjectionMode.
                if (_perspectiveViewsProvider.CheckViewLinkedPreset(view.View, preset) is { } checkedPreset &&
                    _visualSettingsManager.TryGetPresetSettingsById(checkedPreset.Id, out var settings) &&
                    settings.TryGetValue<ProjectionMode>(out var presetProjectionMode))
                {
                    projectionMode = presetProjectionMode;
                }
            }

            // Example: a camera with active fields and two-point set raises the warning without
            // any preset, and a preset mode other than Default raises it whatever the camera is.
            presetsWithParallelProjection = projectionMode is { Value: not ProjectionModes.Default } ||
                                            (cameraParameters.ActiveFields != EltadorAPI.CameraFlags.None && (cameraParameters.ProjectionType is EltadorAPI.ProjectionType.ParallelProjection || cameraParameters.TwoPoint));

            // The first view that needs the warning is enough, so the rest are skipped.
            if (presetsWithParallelProjection) break;
        }

        WarningPart.IsVisible = presetsWithParallelProjection;
    }
}
