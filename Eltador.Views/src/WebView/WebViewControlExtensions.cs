using Avalonia.Controls;

namespace Eltador.Views.WebView
{
    public static class WebViewControlExtensions
    {
        extension(IWebView webView)
        {
            /// <summary>The control that shows the web view's page (the web view itself on the platforms where it is one).</summary>
            public Control? Control => webView as Control;
        }
    }
}
