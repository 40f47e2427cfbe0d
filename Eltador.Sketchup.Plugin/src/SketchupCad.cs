/*
 * The CAD as the renderer sees it: the plug-in's services behind one object.
 */
using Eltador.Cad.Assets;
using Eltador.Cad.Documents;
using Eltador.Cad.EmbeddedData;
using Eltador.Cad.Materials;
using Eltador.Cad.SiteLocations;
using Eltador.Cad.Sounds;
using Eltador.Cad.Views;

namespace Eltador.Sketchup.Plugin;

public class SketchupCad(
    ICadConfiguration configuration,
    ICadEnvironment environment,
    ICadDocuments documents,
    ICadViews views,
    ICadMaterials materials,
    ICadRenderingSync renderingSync,
    ICadAssets assets,
    ICadSound sound,
    ICadEmbeddedData embeddedData,
    ICadSiteLocations siteLocations,
    ICadStoredRenderings storedRenderings,
    ICadLicense license,
    ICadSettings settings,
    ICadFeedbackDialog feedbackDialog,
    ICadAboutDialog aboutDialog,
    ICadUploadManagement uploadManagement) : ICad
{
    public ICadConfiguration Configuration { get; } = configuration;
    public ICadEnvironment Environment { get; } = environment;
    public ICadDocuments Documents { get; } = documents;
    public ICadViews Views { get; } = views;
    public ICadMaterials Materials { get; } = materials;
    public ICadRenderingSync RenderingSync { get; } = renderingSync;
    public ICadAssets Assets { get; } = assets;
    public ICadSound Sound { get; } = sound;
    public ICadEmbeddedData EmbeddedData { get; } = embeddedData;
    public ICadSiteLocations SiteLocations { get; } = siteLocations;
    public ICadStoredRenderings StoredRenderings { get; } = storedRenderings;
    public ICadLicense License { get; } = license;
    public ICadSettings Settings { get; } = settings;
    public ICadFeedbackDialog FeedbackDialog { get; } = feedbackDialog;
    public ICadAboutDialog AboutDialog { get; } = aboutDialog;
    public ICadUploadManagement UploadManagement { get; } = uploadManagement;
}
