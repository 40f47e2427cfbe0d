/*
 * Opens the generator's page in a browser and routes its traffic: page messages go to the view
 * model on the UI thread, external links go to the shell, and view-model availability and import
 * events come back to this window. Every subscription made here is removed when the window closes.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Avalonia.Threading;
using Chaos.Cosmos.Client;
using Eltador.ViewModels.Materials.AIMaterialGenerator;
using Eltador.Views.Cosmos;
using Eltador.Views.WebView;
using CosmosClientType = Eltador.ViewModels.Cosmos.CosmosClientType;

namespace Eltador.Views.Materials.AIMaterialGenerator;

// The constructor and the browser field of AIMaterialGeneratorWindow, which its code-behind uses and does not declare.
public partial class AIMaterialGeneratorWindow
{
    private readonly CosmosBrowser _cosmosBrowser;
    private readonly Func<MaterialTextureOverwriteConfirmationDialog> _textureOverwriteConfirmationDialogFactory;

    /// <summary>
    /// Opens the generator's page (with the name of the material to replace, if any, as its context)
    /// and hands the page's import messages to the view model.
    /// </summary>
    public AIMaterialGeneratorWindow(string? materialName)
    {
        AvaloniaContext.Current.Resolve(out _shellExecutor);
        AvaloniaContext.Current.Resolve(out _viewModel);
        AvaloniaContext.Current.Resolve(out _textureOverwriteConfirmationDialogFactory);
        // The browser is resolved by the client type's name, so a registration under that name
        // must exist.
        _cosmosBrowser = AvaloniaContext.Current.ResolveNamed<CosmosBrowser>(nameof(CosmosClientType.AIMaterialGenerator));
        // With no material name, the view model's own client context is used instead.
        _cosmosBrowser.ClientUri = new CosmosClientUriBuilder(CosmosClientType.AIMaterialGenerator)
            .WithContext(materialName ?? _viewModel.ClientContext)
            .Build();

        InitializeComponent();

        // The discarded task lets the handler return at once, and the overwrite dialog serves as
        // the view model's confirmation callback.
        EventHandler<WebMessageReceivedEventArgs> onPageMessage = (_, e) =>
            Dispatcher.UIThread.Post(() => _ = _viewModel.HandlePageMessageAsync(e.Data, ConfirmTextureOverwriteAsync));
        EventHandler<OpenExternalLinkEventArgs> onExternalLink = (_, e) => _shellExecutor.Execute(e.Link.AbsoluteUri);
        // If the content is not an IWebView, no page messages arrive, but the other subscriptions
        // still apply.
        var webView = _cosmosBrowser.Content as IWebView;
        if (webView is not null)
        {
            webView.WebMessageReceived += onPageMessage;
        }
        _cosmosBrowser.OpenExternalLink += onExternalLink;
        _viewModel.ClientAvailabilityChanged += OnClientAvailabilityChanged;
        _viewModel.MaterialImportRequested += OnMaterialImportRequested;
        _viewModel.MaterialImportFailed += OnMaterialImportFailed;
        // The delegates are kept in locals so the handlers removed here are the same instances
        // added above.
        Closed += (_, _) =>
        {
            if (webView is not null)
            {
                webView.WebMessageReceived -= onPageMessage;
            }
            _cosmosBrowser.OpenExternalLink -= onExternalLink;
            _viewModel.ClientAvailabilityChanged -= OnClientAvailabilityChanged;
            _viewModel.MaterialImportRequested -= OnMaterialImportRequested;
            _viewModel.MaterialImportFailed -= OnMaterialImportFailed;
        };
    }

    /// <summary>
    /// Each confirmation takes a new dialog from the factory, owned by this window.
    /// </summary>
    private Task<bool> ConfirmTextureOverwriteAsync(string filepath) =>
        _textureOverwriteConfirmationDialogFactory().ShowDialogAsync(filepath, this);
}
