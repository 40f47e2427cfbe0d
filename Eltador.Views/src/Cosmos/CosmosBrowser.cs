using System;
using Avalonia.Controls;
using Eltador.ViewModels.Cosmos;
using Eltador.Views.WebView;

namespace Eltador.Views.Cosmos;

/// <summary>
/// The online catalogue's page in a web view: it opens <see cref="ClientUri"/> and hands the page's
/// requests to open a link in the system browser on as <see cref="OpenExternalLink"/>.
/// </summary>
public partial class CosmosBrowser : ContentControl
{
    private readonly IWebView? _webView;
    private Uri? _clientUri;

    public CosmosBrowser(CosmosClientType clientType, IWebViewFactory? webViewFactory = null)
    {
        ClientType = clientType;
        _webView = webViewFactory?.CreateWebView(new WebViewOptions());
        if (_webView is not null)
        {
            _webView.OpenExternalLink += (sender, e) => OpenExternalLink?.Invoke(this, e);
            Content = _webView;
        }
    }

    public event EventHandler<OpenExternalLinkEventArgs>? OpenExternalLink;

    public CosmosClientType ClientType { get; }

    /// <summary>The catalogue page to show; setting it navigates there.</summary>
    public Uri? ClientUri
    {
        get => _clientUri;
        set
        {
            _clientUri = value;
            if (value is not null && _webView is not null)
            {
                _ = _webView.NavigateAsync(value);
            }
        }
    }
}
