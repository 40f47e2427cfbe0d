using Eltador.AvaloniaTheme;
using Eltador.Views.WebView;

namespace Eltador.Views.Veras;

public partial class VerasWindow
{
    /// <summary>Shows the Veras page only while the window's content is licensed; the licence overlay covers the rest.</summary>
    private void UpdateLicensedContent()
    {
        Content = EltadorWindow.GetIsWindowContentLicensed(this) ? _webView.Control : null;
    }
}
