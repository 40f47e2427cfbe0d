using Autofac;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Eltador.Cad;
using Eltador.Cad.CustomObjects;
using Eltador.Cad.Materials;
using Eltador.Cad.Remote;
using Eltador.Core.Logging;
using Eltador.ExtensionMethods;
using Eltador.RendererApi.StandIn;
using Eltador.Views;
using Eltador.Views.Assets.Cosmos;
using Eltador.Views.CustomObjects;
using Eltador.Views.GeneralSettings;
using Eltador.Views.Licensing;
using Eltador.Views.Settings.Account;
using Eltador.Views.MaterialLibrary;
using Eltador.Views.Materials;

namespace Eltador.Gui;

/// <summary>
/// Answers the plug-in's requests by opening their windows on the UI thread: about and feedback as
/// single instances, the document picker at the cursor, the store in the browser, the renderer's
/// window with the renderer started while it is open and the live session started on it (once the user has accepted the licence agreement), the host's view list popup (Windows), the asset library as one window that a user
/// close only hides, the custom objects as a single instance (the host hands its custom objects
/// apart from ICad; without them their requests have no subscriber), the material library and the
/// material editor as single instances, the editor on the material the host names, and the save of a
/// component as an external document with a save-file picker suggesting its name (a cancelled picker
/// saves nothing). Each request ends once its window is shown.
/// </summary>
public class CadRequestOpeners(
    ICad cad,
    SingleInstanceWindowManager<AboutWindow> aboutWindow,
    SingleInstanceWindowManager<FeedbackWindow> feedbackWindow,
    Func<DocumentSelectWindow> documentSelectWindowFactory,
    SingleInstanceWindowManager<RendererWindow> rendererWindow,
    SingleInstanceWindowManager<GeneralSettingsWindow> generalSettingsWindow,
    EltadorInstance renderer,
    ShellExecutor shellExecutor,
    ILogger logger,
    IWindowProvider<CosmosAssetLibraryWindow> assetLibraryWindow,
    SingleInstanceWindowManager<CustomObjectsWindow> customObjectsWindow,
    SingleInstanceWindowManager<AccountSettingsWindow> accountWindow,
    ILifetimeScope scope,
    ICadMaterials materials,
    SingleInstanceWindowManager<MaterialEditorWindow> materialEditorWindow,
    SingleInstanceWindowManager<MaterialLibraryWindow> materialLibraryWindow,
    ICadCustomObjects? customObjects = null,
    RemoteCadConsumer? consumer = null)
{
    public void Subscribe()
    {
        if (consumer is not null)
        {
            consumer.StartedByRenderer = true;
        }

        cad.AboutDialog.OpenAboutDialogRequested += (_, _) => OnUiThread("About", () => _ = aboutWindow.ShowAsync());
        cad.FeedbackDialog.OpenFeedbackDialogRequested += (_, _) => OnUiThread("Feedback", () => _ = feedbackWindow.ShowAsync());
        cad.RenderingSync.OpenDocumentPanelRequested += (_, _) => OnUiThread("Document select", () => documentSelectWindowFactory().Show());
        cad.RenderingSync.StartRendererRequested += (_, _) => AwaitOnUiThread("Start renderer", async () =>
        {
            // Declined, the agreement throws and the renderer does not start.
            await LicenseAcceptanceWindow.EnsureLicenseAcceptanceAsync(scope);
            _ = rendererWindow.ShowAsync(onActivated: _ => renderer.Start(), onClosed: _ => renderer.Stop());
            _ = consumer?.StartLiveSessionAsync();
        });
        cad.Settings.OpenGeneralSettingsDialogRequested += (_, _) => OnUiThread("General settings", () => _ = generalSettingsWindow.ShowAsync());
        cad.License.OpenEltadorStoreRequested += (_, _) =>
            OnUiThread("Store", () => shellExecutor.Execute(ExternalLinks.EltadorStoreToolbar(cad.Environment.HostCad)));
        cad.UploadManagement.OpenUploadManagementDialogRequested += (_, _) =>
            OnUiThread("Upload management", () => _ = accountWindow.ShowAsync(onActivated: w => w.NavigateToUploadManagement()));
        cad.License.OpenUserAreaRequested += (_, _) => OnUiThread("User area", () => _ = accountWindow.ShowAsync(onActivated: w => w.NavigateToAccount()));
        cad.Assets.OpenAssetLibraryRequested += (_, _) => OnUiThread("Asset library", () => assetLibraryWindow.GetOrCreateWindow().ActivateForCadCommand());
        // The host's view list popup is made for Windows only; its scope carries the request (where it opens).
        if (OperatingSystem.IsWindows())
        {
            cad.Views.OpenViewPanelRequested += (_, e) => OnUiThread("View list", () =>
            {
                var viewListScope = scope.BeginLifetimeScope(b => b.RegisterInstance(e));
                var window = viewListScope.Resolve<Eltador.Views.ViewManagement.Cad.ViewListWindow>();
                window.Closed += (_, _) => viewListScope.Dispose();
                window.Show();
            });
        }
        materials.OpenMaterialLibraryRequested += (_, _) => OnUiThread("Material library", () => _ = materialLibraryWindow.ShowAsync());
        materials.OpenMaterialEditorRequested += (_, e) => OnUiThread("Material editor", () =>
        {
            _ = materialEditorWindow.ShowAsync();
            materialEditorWindow.CurrentWindow.SetInitiallySelectedMaterial(e.SelectedMaterial);
        });
        if (customObjects is not null)
        {
            customObjects.OpenCustomObjectsDialogRequested += (_, _) => OnUiThread("Objects", () => _ = customObjectsWindow.ShowAsync());
            customObjects.SaveNativeObjectAsExternalDocumentRequested += (_, e) =>
                AwaitOnUiThread("Save as external document", () => SaveAsExternalDocumentAsync(customObjects, e));
        }
    }

    /// <summary>
    /// Asks for the file in a save-file picker and saves the component there. The picker's owner is a
    /// window of its own, shown without content or frame in the middle of the screen (Avalonia's own
    /// picker opens only over a visible window).
    /// </summary>
    private async Task SaveAsExternalDocumentAsync(ICadCustomObjects objects, SaveNativeObjectAsExternalDocumentRequestEventArgs request)
    {
        var owner = new Window
        {
            Width = 1, Height = 1, SystemDecorations = SystemDecorations.None, ShowInTaskbar = false,
            WindowStartupLocation = WindowStartupLocation.CenterScreen,
        };
        try
        {
            owner.Show();
            var file = await owner.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                Title = Localization.SketchUp.Commands_ExternalDocument_Title,
                SuggestedFileName = request.NameHint,
                DefaultExtension = "skp",
                FileTypeChoices = (Localization.SketchUp.ExportedModels_Name + "|*.skp").GetFilePickerTypesList(),
            });
            if (file?.TryGetLocalPath() is { } path)
            {
                await objects.SaveNativeObjectAsExternalDocumentAsync(request.Document!, request.NativeObjectId!, path);
                logger.LogInformation($"Saved as external document: {path}");
            }
        }
        finally
        {
            owner.Close();
        }
    }

    private void OnUiThread(string request, Action open) => AwaitOnUiThread(request, () =>
    {
        open();
        return Task.CompletedTask;
    });

    private void AwaitOnUiThread(string request, Func<Task> open) =>
        Dispatcher.UIThread.Post(async () =>
        {
            try
            {
                await open();
                logger.LogInformation($"{request} request answered.");
            }
            catch (Exception ex)
            {
                logger.LogException(ex, $"The {request} request failed.", LogLevel.Error);
            }
        });
}
