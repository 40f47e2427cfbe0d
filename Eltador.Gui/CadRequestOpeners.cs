using Avalonia.Threading;
using Eltador.Cad;
using Eltador.Core.Logging;
using Eltador.Views;

namespace Eltador.Gui;

/// <summary>
/// Answers the plug-in's requests by opening their windows on the UI thread: about and feedback as
/// single instances, the document picker at the cursor, the store in the browser. Each request ends
/// once its window is shown.
/// </summary>
public class CadRequestOpeners(
    ICad cad,
    SingleInstanceWindowManager<AboutWindow> aboutWindow,
    SingleInstanceWindowManager<FeedbackWindow> feedbackWindow,
    Func<DocumentSelectWindow> documentSelectWindowFactory,
    ShellExecutor shellExecutor,
    ILogger logger)
{
    public void Subscribe()
    {
        cad.AboutDialog.OpenAboutDialogRequested += (_, _) => OnUiThread(() => _ = aboutWindow.ShowAsync());
        cad.FeedbackDialog.OpenFeedbackDialogRequested += (_, _) => OnUiThread(() => _ = feedbackWindow.ShowAsync());
        cad.RenderingSync.OpenDocumentPanelRequested += (_, _) => OnUiThread(() => documentSelectWindowFactory().Show());
        cad.License.OpenEltadorStoreRequested += (_, _) =>
            OnUiThread(() => shellExecutor.Execute(ExternalLinks.EltadorStoreToolbar(cad.Environment.HostCad)));
    }

    private void OnUiThread(Action open) =>
        Dispatcher.UIThread.Post(() =>
        {
            try
            {
                open();
            }
            catch (Exception ex)
            {
                logger.LogException(ex, "A window could not be opened.", LogLevel.Error);
            }
        });
}
