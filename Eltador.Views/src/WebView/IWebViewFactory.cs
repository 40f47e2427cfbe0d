/*
 * Creates a web view, with options defaulting to null.
 */
namespace Eltador.Views.WebView
{
    public interface IWebViewFactory
    {
        IWebView CreateWebView(WebViewOptions options = null);
    }
}
