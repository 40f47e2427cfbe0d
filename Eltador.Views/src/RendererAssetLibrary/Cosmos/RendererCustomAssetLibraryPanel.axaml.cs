/*
 * Connects a custom-asset browser panel to services resolved from the application container and
 * routes its actions into the shared view model and scene: selection clicks, asset placement,
 * folder browsing and custom-asset-editor launches. Reload suggestions pass through a debouncer
 * whose callback posts the asset update onto the UI thread. Editor state changes open or close a
 * blocking window, and changes to the active asset tool decide whether the browser allows
 * selection. Every subscription is weak and bound to the current mode's subscription lifetime.
 */
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels;
using Eltador.ViewModels.Assets;
using Eltador.ViewModels.Assets.Cosmos;
using Eltador.ViewModels.Renderer;
using Eltador.ViewModels.RendererAssetLibrary;
using Eltador.Views.Assets;
using Eltador.Views.Assets.Cosmos;
using Eltador.Views.CustomAssetEditor;
using Eltador.Views.RendererAssetLibrary.Cosmos;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Eltador.Views.RendererAssetLibrary.Cosmos;

public partial class RendererCustomAssetLibraryPanel : UserControl
{
    public RendererCustomAssetLibraryPanel()
    {
        AvaloniaContext.Current.Resolve(out _viewModel);
        AvaloniaContext.Current.Resolve(out _assetLibrarySourceState);
        AvaloniaContext.Current.Resolve(out _customAssetEditorController);
        AvaloniaContext.Current.Resolve(out _scene);
        AvaloniaContext.Current.Resolve(out _logger);
        // The behavior is resolved with this control passed as its Visual parameter, so the editor
        // commands below are tied to this panel.
        _customAssetEditorBehavior = AvaloniaContext.Current.Resolve<CustomAssetEditorBehavior>(TypedParameter.From<Visual>(this));

        AddAssetCommand = _customAssetEditorBehavior.LaunchCustomAssetEditorNew;
        EditAssetCommand = _customAssetEditorBehavior.LaunchCustomAssetEditorEdit;
        OpenEditorCommand = _customAssetEditorBehavior.LaunchCustomAssetEditorOpen;
        BatchImportCommand = _customAssetEditorBehavior.LaunchCustomAssetEditorBatchImport;

        PlaceAssetCommand = new(ExecutePlaceAsset, CanExecutePlaceAsset);
        BrowseFolderCommand = new(ExecuteBrowseFolder, CanExecuteBrowseFolder);

        // Each reload suggestion restarts the debouncer; when it fires, StartAssetUpdate is posted
        // to the UI thread rather than run inside the debouncer callback.
        _assetUpdateDebouncer = new(() => Dispatcher.UIThread.Post(StartAssetUpdate), AssetUpdateInterval);

        // This must run before UpdateSelectionState, which reads BrowserPanel, a named control
        // that InitializeComponent creates.
        InitializeComponent();

        var lifetime = AvaloniaContext.Current.Resolve<IApplicationState>().CurrentModeSubscriptionLifetime;
        // The weak handler is given its own unsubscribe delegate so it can detach from the view
        // model when the lifetime ends.
        _viewModel.AssetReloadSuggested += WeakEventHandler.Build<AssetSourceEventArgs>(OnAssetReloadSuggested, lifetime, eventHandler =>
            _viewModel.AssetReloadSuggested -= eventHandler);
        PropertyChangedWeakEventManager.AddHandler(_assetLibrarySourceState, OnAssetLibraryStateChanged, lifetime,
            nameof(IAssetLibrarySourceState.CanChangeAssetLibrarySourceConfiguration));
        PropertyChangedWeakEventManager.AddHandler(_customAssetEditorController, OnAssetEditorStateChanged, lifetime,
            nameof(CustomAssetEditorController.State));
        PropertyChangedWeakEventManager.AddHandler(_scene.Assets, OnActiveToolChanged, lifetime, nameof(AssetsSceneModel.ActiveTool));

        // Sets the starting selectability, because the tool handler only reacts to later changes.
        UpdateSelectionState();

        DataContext = _viewModel;
    }

    private void OnAssetItemClick(object sender, CustomAssetItemEventArgs eventArgs)
    {
        if (eventArgs.Item.IsSelectable)
        {
            // Toggles membership: if Remove returns false, the asset was absent and is added.
            // Clicking an asset twice therefore selects it and then deselects it.
            if (!_viewModel.SelectedAssets.Remove(eventArgs.Asset))
            {
                _viewModel.SelectedAssets.Add(eventArgs.Asset);
            }
        }
    }

    private void OnAssetReloadSuggested(object sender, AssetSourceEventArgs eventArgs)
    {
        _assetUpdateDebouncer.Debounce();
    }

    private void OnAssetLibraryStateChanged(object sender, PropertyChangedEventArgs eventArgs)
    {
        // CanExecuteBrowseFolder reads this property, so commands are requeried to refresh the
        // browse command's enabled state.
        RoutedCommand.InvalidateRequerySuggested();
    }

    private void OnAssetEditorStateChanged(object sender, PropertyChangedEventArgs eventArgs)
    {
        // Any state other than Open closes the window, and closing when none is shown does
        // nothing.
        if (_customAssetEditorBehavior.State is CustomAssetEditorState.Open)
        {
            Dispatcher.UIThread.Post(ShowBlockingWindow);
        }
        else
        {
            Dispatcher.UIThread.Post(CloseBlockingWindow);
        }
    }

    private void OnActiveToolChanged(object sender, PropertyChangedEventArgs eventArgs)
    {
        // Posted to the UI thread before BrowserPanel is touched.
        Dispatcher.UIThread.Post(UpdateSelectionState);
    }

    private void UpdateSelectionState()
    {
        // Selection is allowed only while the model selection tool is active.
        BrowserPanel.IsSelectable = _scene.Assets.ActiveTool == AssetInteractionTool.ModelSelection;
    }

    private void CancelAssetUpdate()
    {
        // Cancels, disposes and clears the source, so a second call finds null and does nothing.
        if (_cancellationTokenSource is not null)
        {
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource.Dispose();
            _cancellationTokenSource = null;
        }
    }

    private void ShowBlockingWindow()
    {
        var parentWindow = EltadorWindow.GetWindow(this);
        // A new window is created on each open, and the field holds only the latest one.
        _customAssetEditorBlockingWindow = new CustomAssetEditorBlockingWindow(_customAssetEditorController);
        _customAssetEditorBlockingWindow.Show(parentWindow);
    }

    private void CloseBlockingWindow()
    {
        _customAssetEditorBlockingWindow?.Close();
        _customAssetEditorBlockingWindow = null;
    }

    private bool CanExecutePlaceAsset(object? parameter)
    {
        // The command can run only when its parameter is an asset view model.
        return parameter is AssetViewModel;
    }

    private bool CanExecuteBrowseFolder(object? parameter)
    {
        return _assetLibrarySourceState.CanChangeAssetLibrarySourceConfiguration;
    }

    private async Task PlaceAssetAsync(AssetViewModel assetViewModel)
    {
        // Switching to Placement fires OnActiveToolChanged, which turns off selection in the
        // browser.
        _scene.Assets.ActiveTool = AssetInteractionTool.Placement;
        // Placement always uses the asset's default variant together with its source.
        var assetModelKey = new AssetModelKey(assetViewModel.DefaultVariant.VariantId, assetViewModel.Source);
        string variantName = assetViewModel.StaticData.GetName(assetModelKey.VariantId);
        var outline = await assetViewModel.StaticData.GetOutlineAsync(assetModelKey.VariantId);
        // The name and outline are fetched before placement begins, so the factory builds the
        // placed item from values already loaded.
        await _scene.Assets.BeginSingleAssetPlacementAsync(assetModelKey, () =>
            new(_scene.Assets, assetModelKey.Source, assetModelKey.VariantId, variantName) { Outline = outline });
    }

    private async Task BrowseFolderAsync(IStorageProvider storageProvider)
    {
        string choice = await AssetLibraryDialogs.ChooseLocalAssetDirectoryAsync(storageProvider, _viewModel.LocalAssetsDirectory);
        // An empty or null choice, such as a cancelled dialog, leaves the directory unchanged.
        if (!string.IsNullOrEmpty(choice))
        {
            _viewModel.LocalAssetsDirectory = choice;
        }
    }
}
