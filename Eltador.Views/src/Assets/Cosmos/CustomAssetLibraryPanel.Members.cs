/*
 * Declares the custom asset panel's services, commands and read state. Every reload goes through
 * StartAssetUpdate, which cancels the running read's source before creating a new one, so the
 * field holds only the latest read's source. UpdateAssets runs that read and logs and shows
 * failures. Placement and folder browsing run as async void command handlers.
 */
using System;
using System.Threading;
using System.Windows.Input;
using Avalonia.Controls;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Assets;
using Eltador.ViewModels.Assets;
using Eltador.ViewModels.Assets.Cosmos;
using Eltador.ViewModels.Assets.Placement;

namespace Eltador.Views.Assets.Cosmos;

// The members of CustomAssetLibraryPanel its code-behind uses and does not declare.
public partial class CustomAssetLibraryPanel : IWeakSubscriptionLifetime
{
    /// <summary>How long reload suggestions are collected before the assets are read again.</summary>
    private static readonly TimeSpan AssetUpdateInterval = TimeSpan.FromMilliseconds(500);

    private readonly CustomAssetLibraryViewModel _viewModel;
    private readonly IAssetPlacementController _assetPlacementController;
    private readonly IAssetLibrarySourceState _assetLibrarySourceState;
    private readonly ILogger _logger;
    private readonly CustomAssetEditorBehavior _customAssetEditorBehavior;
    private readonly Debouncer _assetUpdateDebouncer;
    /// <summary>
    /// The source of the read in progress. It is null until the first read starts.
    /// </summary>
    private CancellationTokenSource? _cancellationTokenSource;

    public ICommand AddAssetCommand { get; }
    public ICommand EditAssetCommand { get; }
    public ICommand OpenEditorCommand { get; }
    public ICommand BatchImportCommand { get; }
    public RelayCommand PlaceAssetCommand { get; }
    public RelayCommand BrowseFolderCommand { get; }

    /// <summary>Reads the local assets folder again, cancelling a read still running; a failed read shows its error.</summary>
    private void StartAssetUpdate()
    {
        CancelAssetUpdate();
        _cancellationTokenSource = new CancellationTokenSource();
        // The source itself is passed, not only its token, so UpdateAssets can tell a cancellation
        // it requested from any other failure.
        UpdateAssets(this, _viewModel, _logger, _cancellationTokenSource);
    }

    /// <summary>Reads the custom assets; a failed read (not a cancelled one) is logged and shown over the owner's window.</summary>
    internal static async void UpdateAssets(Control owner, CustomAssetLibraryViewModel viewModel, ILogger logger, CancellationTokenSource cancellationTokenSource)
    {
        // An OperationCanceledException is ignored only when this read's own source was cancelled.
        // One raised for another reason is logged and shown like any other error.
        try
        {
            await viewModel.UpdateAssetsAsync(cancellationTokenSource.Token);
        }
        catch (OperationCanceledException) when (cancellationTokenSource.IsCancellationRequested)
        {
        }
        catch (Exception ex)
        {
            logger.LogException(ex);
            // When no window is found for the owner, the error is only logged.
            if (EltadorWindow.GetWindow(owner) is { } window)
            {
                // A missing assets directory is passed as an empty string.
                await AssetLibraryDialogs.HandleLoadingErrorsAsync(window, ex, viewModel.LocalAssetsDirectory ?? string.Empty, AssetSourceType.Custom);
            }
        }
    }

    private async void ExecutePlaceAsset(object? parameter)
    {
        try
        {
            // A placement context supplies both the asset and a placement mode, while a bare asset
            // view model is placed without a mode. Any other parameter does nothing.
            switch (parameter)
            {
                case AssetPlacementContext context:
                    await PlaceAssetAsync(context.Asset, context.Mode);
                    break;
                case AssetViewModel asset:
                    await PlaceAssetAsync(asset);
                    break;
            }
        }
        catch (Exception ex)
        {
            // Exceptions are caught and logged here because an async void method cannot hand them
            // back to the command's caller.
            _logger.LogException(ex);
        }
    }

    private async void ExecuteBrowseFolder(object? parameter)
    {
        // When the panel has no top level or no storage provider, the command does nothing.
        if (TopLevel.GetTopLevel(this)?.StorageProvider is { } storageProvider)
        {
            await BrowseFolderAsync(storageProvider);
        }
    }
}
