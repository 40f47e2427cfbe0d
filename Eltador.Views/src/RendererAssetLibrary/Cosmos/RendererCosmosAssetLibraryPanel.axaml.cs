/*
 * Embeds a Cosmos browser in a collapsible asset library section and shows it only while the panel
 * is loaded, the expander is open, the selection cannot be modified and the client is not reported
 * unavailable. The constructor resolves services, points the browser at a renderer client URI and
 * subscribes weak handlers. Every handler that affects visibility calls
 * UpdateCosmosBrowserContent, which re-checks all four conditions on the UI thread. Loading and
 * unloading start and stop the view model's listening. Switching interaction tools first settles
 * any unsaved multi-asset placement.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Chaos.Cosmos.Client;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels;
using Eltador.ViewModels.Assets.Placement;
using Eltador.ViewModels.Cosmos;
using Eltador.ViewModels.Assets.Cosmos;
using Eltador.ViewModels.RendererAssetLibrary;
using Eltador.ViewModels.RendererAssetLibrary.Cosmos;
using Eltador.Views.Cosmos;
using Eltador.Views.WebView;

namespace Eltador.Views.RendererAssetLibrary.Cosmos;

public partial class RendererCosmosAssetLibraryPanel : AssetLibraryPanelBase
{
    private readonly AssetSelectionViewModel _viewModel;
    private readonly ShellExecutor _shellExecutor;
    private readonly ILogger _logger;
    private readonly RendererCosmosBrowserViewModel _cosmosBrowserViewModel;
    private readonly CosmosBrowser _cosmosBrowser;
    /// <summary>
    /// Set from availability events: true only after the client reports itself unavailable, and
    /// false at the start, so the browser can appear before any availability event arrives.
    /// </summary>
    private bool _showError;

    public RendererCosmosAssetLibraryPanel()
    {
        AvaloniaContext.Current.Resolve(out _viewModel);
        AvaloniaContext.Current.Resolve(out _shellExecutor);
        AvaloniaContext.Current.Resolve(out _logger);
        AvaloniaContext.Current.Resolve(out _cosmosBrowserViewModel);
        // This lifetime bounds the external-link, availability and property-change subscriptions
        // below, so they are removed together when it ends.
        var lifetime = AvaloniaContext.Current.Resolve<IApplicationState>().CurrentModeSubscriptionLifetime;
        InitializeComponent();
        this.InstallHyperlinkButtonUriNavigation(null, _shellExecutor);
        // The name selects which registered CosmosBrowser instance this panel hosts.
        _cosmosBrowser = AvaloniaContext.Current.ResolveNamed<CosmosBrowser>("RendererAssetLibrary");
        _cosmosBrowser.ClientUri = new CosmosClientUriBuilder(CosmosClientType.Renderer)
            .WithContext(_cosmosBrowserViewModel.ClientContext)
            .Build();
        _cosmosBrowser.OpenExternalLink += WeakEventHandler.Build<OpenExternalLinkEventArgs>(
            OnOpenExternalLink, lifetime, eventHandler => _cosmosBrowser.OpenExternalLink -= eventHandler);
        _cosmosBrowserViewModel.ClientAvailabilityChanged += WeakEventHandler.Build<CosmosAvailabilityChangedEventArgs>(
            OnClientAvailabilityChanged, lifetime, eventHandler => _cosmosBrowserViewModel.ClientAvailabilityChanged -= eventHandler);
        // Unlike the other subscriptions, this one is tied to the panel itself rather than the
        // mode subscription lifetime.
        _cosmosBrowserViewModel.AssetPlacementError += WeakEventHandler.Build<AssetPlacementErrorEventArgs>(
            OnAssetPlacementError, this, eventHandler => _cosmosBrowserViewModel.AssetPlacementError -= eventHandler);
        PropertyChangedWeakEventManager.AddHandler(_viewModel, OnCanModifySelectionChanged, lifetime, nameof(_viewModel.CanModifySelection));
        DataContext = _viewModel;
        CosmosAssetToolbarPanel.InteractionTabStrip.SelectionChanged += InteractionTabStrip_SelectionChanged;
        // Rotation and scaling tabs are enabled once, here, from IsInteractionToolSupported;
        // nothing in this class re-evaluates them later.
        CosmosAssetToolbarPanel.RotationItem.IsEnabled = IsInteractionToolSupported(AssetInteractionTool.Rotating);
        CosmosAssetToolbarPanel.ScalingItem.IsEnabled = IsInteractionToolSupported(AssetInteractionTool.Scaling);
    }

    protected override void OnLoaded(RoutedEventArgs eventArgs)
    {
        base.OnLoaded(eventArgs);
        _cosmosBrowserViewModel.StartListening();
        // Listening starts before the visibility check, and the check itself is queued, so it sees
        // the panel as loaded.
        UpdateCosmosBrowserContent();
    }

    protected override void OnUnloaded(RoutedEventArgs eventArgs)
    {
        base.OnUnloaded(eventArgs);
        _cosmosBrowserViewModel.StopListening();
        // The queued check reads IsLoaded when it runs, so after unloading it detaches the browser
        // from the section.
        UpdateCosmosBrowserContent();
    }

    protected override async Task<DialogResult> PromptForUnsavedChangesInternalAsync(bool cancellable)
    {
        var window = EltadorWindow.GetWindow(this) ?? throw new InvalidOperationException("Panel is no longer attached to a window");

        // A result other than None ends the prompt here. None means the inaccessible-document step
        // did not decide, so the save-on-exit prompt runs next.
        if (await PromptToDiscardChangesForInaccessibleDocumentAsync(window, cancellable) is var discardResult && discardResult is not DialogResult.None)
        {
            return discardResult;
        }

        return await PromptToSaveOnExitAsync(window, cancellable);
    }

    private async void InteractionTabStrip_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Ignore selection changes that don't select a different interaction tool
        if (!(sender is TabStrip { SelectedItem: TabStripItem { Tag: AssetInteractionTool tool } } tabs && ActiveTool != tool))
        {
            return;
        }

        // Since tabs change selection before SelectionChanged is triggered, revert to the previous tab if we could
        // not handle the unsaved placement. Otherwise, enable the new interaction tool.
        if (!await TryHandleUnsavedMultiAssetPlacementAsync())
        {
            // RemovedItems holds the previously selected tab. If it is empty, FirstOrDefault
            // yields null and the strip is left with no selection.
            tabs.SetCurrentValue(SelectingItemsControl.SelectedItemProperty, e.RemovedItems.Cast<TabStripItem>().FirstOrDefault());
            return;
        }

        await EnableInteractionToolAsync(tool);
    }

    private void OnCanModifySelectionChanged(object? sender, PropertyChangedEventArgs eventArgs)
    {
        UpdateCosmosBrowserContent();
    }

    private void OnExpanded(object? sender, RoutedEventArgs eventArgs)
    {
        UpdateCosmosBrowserContent();
    }

    private void OnCollapsed(object? sender, RoutedEventArgs eventArgs)
    {
        UpdateCosmosBrowserContent();
    }

    private void OnClientAvailabilityChanged(object? sender, CosmosAvailabilityChangedEventArgs eventArgs)
    {
        // Unavailable clients hide the browser. For example, IsAvailable false sets _showError
        // true, and the next update clears the section.
        _showError = !eventArgs.IsAvailable;
        UpdateCosmosBrowserContent();
    }

    private void OnOpenExternalLink(object? sender, OpenExternalLinkEventArgs eventArgs)
    {
        _shellExecutor.Execute(eventArgs.Link.AbsoluteUri);
    }

    private void OnAssetPlacementError(object? sender, AssetPlacementErrorEventArgs eventArgs)
    {
        _logger.LogException(eventArgs.Exception);
        // The dialog is queued on the UI thread and not awaited, so the handler returns right
        // after logging.
        Dispatcher.UIThread.InvokeAsync(ShowAssetPlacementErrorAsync);
    }

    private Task ShowAssetPlacementErrorAsync()
    {
        var window = EltadorWindow.GetWindow(this);
        var title = Localization.Assets.Library_Title;
        var body = Localization.Assets.Library_Import_Error_Body;
        return MessageBox.ShowAsync(window, title, body,
            footer: footer => footer.WithOkButton(),
            icon: MessageBox.ErrorIcon);
    }

    private void UpdateCosmosBrowserContent()
    {
        // Deferred to the UI thread, so the conditions are read when the delegate runs, not when
        // the update is requested.
        Dispatcher.UIThread.InvokeAsync(() =>
        {
            // All four must hold. For example, loaded, expanded, CanModifySelection false and no
            // error shows the browser. If CanModifySelection turns true, the section is emptied.
            if (IsLoaded && Expander.IsExpanded && !_viewModel.CanModifySelection && !_showError)
            {
                CosmosAssetsLibrarySection.Content = _cosmosBrowser;
            }
            else
            {
                CosmosAssetsLibrarySection.Content = null;
            }
        });
    }
}
