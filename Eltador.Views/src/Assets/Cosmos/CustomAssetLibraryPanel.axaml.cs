/*
 * Hosts the custom asset library panel. The constructor resolves the view model, placement
 * controller, source-configuration state and logger from the Avalonia component context. It points
 * the editor commands at a behavior bound to this control and adds place and browse commands.
 * Reload suggestions from the view model pass through a debouncer that posts StartAssetUpdate to
 * the UI thread, so a burst of events becomes one update. Loading starts an update only when no
 * snapshot exists yet, and unloading cancels any pending one.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Assets;
using Eltador.ViewModels.Assets;
using Eltador.ViewModels.Assets.Cosmos;
using Eltador.ViewModels.Assets.Placement;
using System.Windows.Input;

namespace Eltador.Views.Assets.Cosmos;

public partial class CustomAssetLibraryPanel : UserControl
{
    public CustomAssetLibraryPanel()
    {
        Eltador.ComponentContextExtensions.Resolve(AvaloniaContext.Current, out _viewModel);
        Eltador.ComponentContextExtensions.Resolve(AvaloniaContext.Current, out _assetPlacementController);
        Eltador.ComponentContextExtensions.Resolve(AvaloniaContext.Current, out _assetLibrarySourceState);
        Eltador.ComponentContextExtensions.Resolve(AvaloniaContext.Current, out _logger);
        // The behavior is resolved with this control passed as a typed Visual parameter, so the
        // editor commands it supplies are tied to this panel.
        _customAssetEditorBehavior = global::Autofac.ResolutionExtensions.Resolve<Views.Assets.CustomAssetEditorBehavior>(AvaloniaContext.Current, global::Autofac.TypedParameter.From<global::Avalonia.Visual>(this));
        AddAssetCommand = _customAssetEditorBehavior.LaunchCustomAssetEditorNew;
        EditAssetCommand = _customAssetEditorBehavior.LaunchCustomAssetEditorEdit;
        OpenEditorCommand = _customAssetEditorBehavior.LaunchCustomAssetEditorOpen;
        BatchImportCommand = _customAssetEditorBehavior.LaunchCustomAssetEditorBatchImport;
        PlaceAssetCommand = new RelayCommand(ExecutePlaceAsset, CanExecutePlaceAsset);
        BrowseFolderCommand = new RelayCommand(ExecuteBrowseFolder, CanExecuteBrowseFolder);
        _assetUpdateDebouncer = new Debouncer(delegate
        {
            // Posting to the UI thread, rather than calling StartAssetUpdate directly, keeps the
            // update on the dispatcher whatever thread the debouncer fires on.
            Dispatcher.UIThread.Post(StartAssetUpdate);
        }, AssetUpdateInterval);
        InitializeComponent(true);
        // A weak subscription keeps the view model from holding this panel alive; the unsubscribe
        // delegate removes the handler from the same event.
        _viewModel.AssetReloadSuggested += WeakEventHandler.Build<AssetSourceEventArgs>(OnAssetReloadSuggested, this, delegate (EventHandler<AssetSourceEventArgs> eventHandler)
        {
            _viewModel.AssetReloadSuggested -= eventHandler;
        });
        // Only changes to CanChangeAssetLibrarySourceConfiguration reach the handler, which
        // requeries commands so BrowseFolderCommand's enabled state follows that flag.
        PropertyChangedWeakEventManager.AddHandler(_assetLibrarySourceState, OnAssetLibraryStateChanged, this, new string[1] { "CanChangeAssetLibrarySourceConfiguration" });
        DataContext = _viewModel;
    }

    protected override void OnLoaded(RoutedEventArgs eventArgs)
    {
        base.OnLoaded(eventArgs);
        // Skips the update when a snapshot already exists, so showing the panel again does not
        // refetch; later refreshes arrive through the debouncer.
        if (_viewModel.Snapshot == null)
        {
            StartAssetUpdate();
        }
    }

    protected override void OnUnloaded(RoutedEventArgs eventArgs)
    {
        base.OnUnloaded(eventArgs);
        // Stops any in-flight update so it does not keep running for a panel that is no longer
        // shown.
        CancelAssetUpdate();
    }

    private void OnAssetReloadSuggested(object? sender, AssetSourceEventArgs eventArgs)
    {
        _assetUpdateDebouncer.Debounce();
    }

    private void OnAssetLibraryStateChanged(object? sender, global::System.ComponentModel.PropertyChangedEventArgs eventArgs)
    {
        RoutedCommand.InvalidateRequerySuggested(null);
    }

    private void CancelAssetUpdate()
    {
        if (_cancellationTokenSource != null)
        {
            // Cancel comes before Dispose, and clearing the field afterwards makes a second call a
            // no-op.
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource.Dispose();
            _cancellationTokenSource = null;
        }
    }

    private async Task PlaceAssetAsync(AssetViewModel assetViewModel, AssetPlacementMode? assetPlacementMode = null)
    {
        AssetSourceType sourceType = assetViewModel.Source;
        VariantViewModel defaultVariant = assetViewModel.DefaultVariant;
        // Only the default variant is placed, and placement begins only after its outline has been
        // awaited.
        AssetOutline outline = await defaultVariant.StaticData.GetOutlineAsync(defaultVariant.VariantId);
        AssetPlacementEventArgs arguments = new AssetPlacementEventArgs(new AssetDefinition
        {
            Id = defaultVariant.VariantId,
            Name = defaultVariant.Name,
            PreviewImage = defaultVariant.Thumbnail,
            Description = defaultVariant.Description,
            Outline = outline
        }, sourceType, assetPlacementMode);
        _assetPlacementController.BeginAssetPlacement(arguments);
    }

    private async Task BrowseFolderAsync(IStorageProvider storageProvider)
    {
        string localAssetDirectory = await AssetLibraryDialogs.ChooseLocalAssetDirectoryAsync(storageProvider, _viewModel.LocalAssetsDirectory);
        // A null or empty result, such as a dismissed dialog, leaves the current directory
        // unchanged.
        if (!string.IsNullOrEmpty(localAssetDirectory))
        {
            _viewModel.LocalAssetsDirectory = localAssetDirectory;
        }
    }

    private bool CanExecutePlaceAsset(object? parameter)
    {
        // Accepts either a placement context or a bare asset view model; any other parameter,
        // including null, disables the command.
        return parameter is Views.Assets.Cosmos.AssetPlacementContext || parameter is AssetViewModel;
    }

    private bool CanExecuteBrowseFolder(object? parameter)
    {
        return _assetLibrarySourceState.CanChangeAssetLibrarySourceConfiguration;
    }
}
