/*
 * Window that ties the view model's listening to its own lifetime, starting it on open and
 * stopping it on close. It shows the generator content only while the client reports that it is
 * available. It re-raises import requests and failures with itself as sender.
 */
using System;
using Avalonia.Controls;
using Avalonia.Threading;
using Chaos.Cosmos.Client;
using Eltador.Gui.WindowManagement;
using Eltador.ViewModels.Assets.Cosmos;
using Eltador.ViewModels.Materials.AIMaterialGenerator;
using Eltador.Views.Licensing;

namespace Eltador.Views.Materials.AIMaterialGenerator;

[LicenseRequired]
public partial class AIMaterialGeneratorWindow : EltadorStoredStateWindow
{
    private readonly ShellExecutor _shellExecutor;

    private readonly AIMaterialGeneratorViewModel _viewModel;

    public event EventHandler<AIMaterialGeneratorEventArgs>? MaterialImportRequested;
    
    public event EventHandler? MaterialImportFailed;
    
    protected override void OnOpened(EventArgs eventArgs)
    {
        base.OnOpened(eventArgs);
        
        _viewModel.StartListening();
    }

    protected override void OnClosed(EventArgs eventArgs)
    {
        base.OnClosed(eventArgs);
        
        _viewModel.StopListening();
    }
    
    private void OnClientAvailabilityChanged(object? sender, CosmosAvailabilityChangedEventArgs eventArgs)
    {
        // The content change is posted to the UI thread because Avalonia controls may only be
        // changed there.
        Dispatcher.UIThread.Post(() =>
        {
            if (eventArgs.IsAvailable)
            {
                AIMaterialGenerator.Content = _cosmosBrowser;
            }
            else
            {
                AIMaterialGenerator.Content = null;
            }
        });
    }
    
    private void OnMaterialImportRequested(object? sender, AIMaterialGeneratorEventArgs eventArgs)
    {
        MaterialImportRequested?.Invoke(this, eventArgs);
    }

    private void OnMaterialImportFailed(object? sender, EventArgs eventArgs)
    {
        // The incoming arguments are dropped, so subscribers receive EventArgs.Empty with this
        // window as sender.
        MaterialImportFailed?.Invoke(this, EventArgs.Empty);
    }
}
