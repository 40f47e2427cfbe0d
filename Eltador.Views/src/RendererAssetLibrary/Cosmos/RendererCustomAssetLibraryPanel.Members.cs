using System;
using System.Threading;
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Assets;
using Eltador.ViewModels;
using Eltador.ViewModels.Assets;
using Eltador.ViewModels.Assets.Cosmos;
using Eltador.Views.Assets;
using Eltador.Views.CustomAssetEditor;

namespace Eltador.Views.RendererAssetLibrary.Cosmos;

// The members of RendererCustomAssetLibraryPanel its code-behind uses and does not declare.
public partial class RendererCustomAssetLibraryPanel
{
    /// <summary>How long reload suggestions are collected before the assets are read again.</summary>
    private static readonly TimeSpan AssetUpdateInterval = TimeSpan.FromMilliseconds(500);

    private readonly CustomAssetLibraryViewModel _viewModel;
    private readonly IAssetLibrarySourceState _assetLibrarySourceState;
    private readonly CustomAssetEditorController _customAssetEditorController;
    private readonly EltadorScene _scene;
    private readonly ILogger _logger;
    private readonly CustomAssetEditorBehavior _customAssetEditorBehavior;
    private readonly Debouncer _assetUpdateDebouncer;
    private CancellationTokenSource? _cancellationTokenSource;
    private CustomAssetEditorBlockingWindow? _customAssetEditorBlockingWindow;

    public ICommand AddAssetCommand { get; }
    public ICommand EditAssetCommand { get; }
    public ICommand OpenEditorCommand { get; }
    public ICommand BatchImportCommand { get; }
    public RelayCommand PlaceAssetCommand { get; }
    public RelayCommand BrowseFolderCommand { get; }

    /// <summary>The assets are read on the first show; a panel shown again keeps them until a reload is suggested.</summary>
    protected override void OnLoaded(RoutedEventArgs eventArgs)
    {
        base.OnLoaded(eventArgs);
        if (_viewModel.Snapshot == null)
        {
            StartAssetUpdate();
        }
    }

    protected override void OnUnloaded(RoutedEventArgs eventArgs)
    {
        base.OnUnloaded(eventArgs);
        CancelAssetUpdate();
        CloseBlockingWindow();
    }

    /// <summary>Reads the local assets folder again, cancelling a read still running; a failed read shows its error.</summary>
    private void StartAssetUpdate()
    {
        CancelAssetUpdate();
        _cancellationTokenSource = new CancellationTokenSource();
        Eltador.Views.Assets.Cosmos.CustomAssetLibraryPanel.UpdateAssets(this, _viewModel, _logger, _cancellationTokenSource);
    }

    private async void ExecutePlaceAsset(object? parameter)
    {
        try
        {
            if (parameter is AssetViewModel asset)
            {
                await PlaceAssetAsync(asset);
            }
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }

    private async void ExecuteBrowseFolder(object? parameter)
    {
        if (TopLevel.GetTopLevel(this)?.StorageProvider is { } storageProvider)
        {
            await BrowseFolderAsync(storageProvider);
        }
    }
}
