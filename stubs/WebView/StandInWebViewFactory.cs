// Stand-in for the browser engine the views' web view wraps (WebView2 on Windows, WebKit on macOS,
// none on Linux): each web view it creates is a StandInWebView.
namespace Eltador.Views.WebView.StandIn;

public sealed class StandInWebViewFactory : IWebViewFactory
{
    /// <summary>Raised with each web view created, so that a start or test can drive its page side.</summary>
    public event EventHandler<StandInWebView>? WebViewCreated;

    public IWebView CreateWebView(WebViewOptions? options = null)
    {
        var webView = new StandInWebView(options ?? new WebViewOptions());
        WebViewCreated?.Invoke(this, webView);
        return webView;
    }
}
