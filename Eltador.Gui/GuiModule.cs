using Autofac;
using Chaos.Accounts;
using Chaos.Accounts.Services;
using Chaos.Diagnostics;
using Chaos.Utils;
using Eltador.Cad;
using Eltador.Core.Logging;
using Eltador.Cad.Documents;
using Eltador.Execution;
using Eltador.FeatureFlags;
using Eltador.Feedback;
using Eltador.Feedback.Client;
using Eltador.Endpoints;
using Eltador.Http;
using Eltador.License.Services;
using Eltador.LicenseServer.StandIn;
using Eltador.Network;
using Eltador.RendererApi;
using Eltador.RendererApi.StandIn;
using Eltador.Versioning;
using Eltador.Versioning.Adapter;
using Eltador.Versioning.Client;
using Eltador.ViewModels;
using Eltador.ViewModels.Feedback;
using Eltador.Views;
using Eltador.Views.LightManagement;
using Eltador.ViewModels.LightManagement;
using Eltador.Views.LicenseAcknowledgement;
using Eltador.Views.Licensing;
using Eltador.Views.RendererInput;
using Eltador.Hmd;
using Eltador.Integration.Common;
using Eltador.FileSystem;
using Eltador.SystemInformation;
using Eltador.Progress;
using Eltador.ViewModels.ViewManagement;
using Avalonia.Controls;
using Eltador.EltadorSettings;
using Eltador.License;
using Eltador.ViewModels.GeneralSettings;
using Eltador.ViewModels.License;
using Eltador.ViewModels.Licensing;
using Eltador.ViewModels.Renderer;
using Eltador.Views.GeneralSettings;
using Eltador.Views.Hotkeys;
using Eltador.Cad.EmbeddedData;
using Eltador.Renderer;
using Eltador.ViewModels.Collaboration;
using Eltador.ViewModels.Collaboration.Bcf;
using Eltador.BuildingPerformance;
using Eltador.BuildingPerformance.StandIn;
using Eltador.Export.Pdf;
using Eltador.Export.Xlsx;
using Eltador.ViewModels.BuildingPerformance;
using Eltador.Views.BuildingPerformance;

namespace Eltador.Gui;

/// <summary>
/// The views and the services they resolve, over the CAD host the plug-in reaches: the windows as
/// plain types (each resolved window gets its own scope from AvaloniaContext), one window manager
/// per window type, the web-service clients, the accounts library, and the stand-ins of the licence
/// service and the renderer where those outside programs would be. The host's custom objects, which
/// ICad does not carry, and the renderer's link to the CAD (its live session), come apart.
/// </summary>
public class GuiModule(ICad cad, ILogger logger, Eltador.Cad.CustomObjects.ICadCustomObjects? customObjects = null,
    Eltador.Cad.Remote.RemoteCadConsumer? consumer = null) : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        // The views as ViewsModule registers them; the registrations below add what they resolve, and
        // where one repeats a view's type it sets the lifetime this start needs.
        builder.RegisterModule<ViewsModule>();
        builder.RegisterGeneric(typeof(SingleInstanceWindowManager<>)).SingleInstance();

        // The renderer window with the GUI modes, and the renderer's keys.
        builder.RegisterType<RendererWindow>();
        builder.Register(c => c.Resolve<SingleInstanceWindowManager<RendererWindow>>().CurrentWindow)
            .As<IRendererWindow>().As<IRendererProgressOverlay>().ExternallyOwned();
        builder.RegisterType<ApplicationState>().As<IApplicationState>().SingleInstance();
        builder.RegisterType<ViewExportManager>().AsSelf().As<IViewExportManager>().SingleInstance();
        builder.RegisterType<ToastNotificationService>().As<IToastNotificationService>().SingleInstance();
        builder.RegisterType<GraphicsDriversRecommendation>();
        builder.RegisterType<Eltador.ViewModels.Revit.LinkFamilyToAssetViewModel>();
        builder.RegisterType<ComputerStatsInquirer>().As<IComputerStatsInquirer>().SingleInstance();
        builder.RegisterType<ApplicationDirectories>().As<IApplicationDirectories>().SingleInstance();
        builder.RegisterType<NativeFileSystemProvider>().As<IFileSystemProvider>().SingleInstance();

        builder.RegisterType<FeedbackViewModel>();
        builder.RegisterType<DocumentSelectViewModel>().SingleInstance();

        builder.RegisterInstance(cad).As<ICad>();
        if (consumer is not null)
        {
            builder.RegisterInstance(consumer);
        }
        builder.RegisterInstance(cad.Environment).As<ICadEnvironment>();
        builder.RegisterInstance(cad.Documents).As<ICadDocuments>();
        builder.RegisterInstance(logger).As<ILogger>();
        builder.RegisterType<ShellExecutor>().SingleInstance();
        builder.RegisterType<ProcessProvider>().As<IProcessProvider>().SingleInstance();
        builder.RegisterType<ShutdownManager>().As<IShutdownManager>().AsSelf().SingleInstance();
        builder.RegisterType<AvaloniaUIThreadDispatcher>().As<Eltador.Common.Dispatching.IDispatcher>().SingleInstance();
        builder.RegisterInstance(new FeatureFlags([])).As<IFeatureFlagProviderBase>();

        builder.RegisterType<WebServicesEndpoints>().As<IWebServiceEndpoints>().SingleInstance();
        builder.Register(_ => new HttpProvider(null)).As<IHttpProvider>().SingleInstance();
        builder.Register(c => new VersioningClient(c.Resolve<IHttpProvider>(), c.Resolve<IWebServiceEndpoints>().UseVersioningEndpoint()))
            .As<IVersioningClient>().SingleInstance();
        builder.Register(c => new FeedbackClient(c.Resolve<IHttpProvider>(), c.Resolve<IWebServiceEndpoints>().UseFeedbackEndpoint()))
            .As<IFeedbackClient>().SingleInstance();
        builder.Register(_ => new VersionReader(typeof(AboutWindow).Assembly)).As<IVersionReader>().SingleInstance();
        builder.RegisterType<UpdateStatusProvider>().As<IUpdateStatusProvider>().SingleInstance();

        // i22: the integration module (017/026) with the licence, accounts (016) and cloud modules it
        // registers and its startup log, and the last-rendered document over the renderer's; the
        // Chaos framework's services the accounts library takes follow.
        builder.RegisterModule<Eltador.Integration.IntegrationModule>();
        builder.RegisterType<Eltador.Integration.ViewportContextProvider>().As<Eltador.Integration.IViewportContextProvider>().SingleInstance();
        builder.RegisterType<Eltador.Integration.LastRenderedDocumentProvider>().As<Eltador.Integration.ILastRenderedDocumentProvider>().SingleInstance();
        builder.RegisterType<EmptyLogSource>().As<ILogSource>().SingleInstance();
        builder.RegisterType<Chaos.FileSystem.NativeFileSystemProvider>().As<Chaos.FileSystem.IFileSystemProvider>().SingleInstance();
        builder.RegisterType<NativeTimerFactory>().As<ITimerFactory>().SingleInstance();
        builder.RegisterType<Chaos.WebServices.HttpProvider>().Keyed<Chaos.WebServices.IHttpProvider>(Chaos.WebServices.Authorization.No).SingleInstance();

        // Outside programs: the renderer (the licence service, always refusing, comes with the integration module).
        builder.RegisterType<EltadorInstance>().AsSelf().As<IEltadorInstance>().SingleInstance();
        builder.RegisterType<HmdState>().As<IHmdState>().SingleInstance();
        builder.RegisterType<RendererSurface>().Keyed<Control>("RendererSurface");

        builder.RegisterType<CadRequestOpeners>().SingleInstance();

        // Video export (v-video): the export dialog, its settings and the renderer settings it pushes.
        builder.RegisterType<Eltador.Renderer.RendererSettingsSetter>().SingleInstance();
        builder.RegisterType<Eltador.Views.VideoRecording.VideoExportViewModel>().AsSelf().AsImplementedInterfaces();
        builder.RegisterType<Eltador.Progress.ProgressInfo>().As<IProgressInfo>();
        // The video mode (V): the path editor panel and the timeline strip share one path editor
        // view model over the path, whose keyframes record the renderer's camera.
        builder.RegisterType<Eltador.VideoRecording.VideoPathEditor>().As<Eltador.VideoRecording.IVideoEditor>().SingleInstance();
        builder.Register(c => c.Resolve<RendererCamera>()).As<IRendererCamera>();
        builder.RegisterType<Eltador.ViewModels.VideoRecording.VideoEditorViewModel>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.WorldTransfer.LiveUpdatesState>().As<Eltador.ViewModels.WorldTransfer.ILiveUpdatesState>().SingleInstance();
        builder.RegisterInstance(new RendererModePanels(GuiMode.Video, typeof(Eltador.Views.VideoRecording.VideoEditPanel), typeof(Eltador.Views.VideoRecording.VideoTimelinePanel)));
        // The paper model's custom selection (v-video): its strip over the renderer while the user
        // picks objects in the viewport, and the picks it applies or discards.
        builder.RegisterType<Eltador.ViewModels.PaperModel.PaperModelCustomizationState>().SingleInstance();
        builder.RegisterInstance(new RendererModePanels(GuiMode.CustomSelection, null, typeof(Eltador.Views.PaperModel.PaperModelCustomizationContextualPanel)));
        // The renderer window's own settings (v-video): their view models.
        builder.RegisterType<Eltador.ViewModels.Settings.RendererWindow.CustomizationSettingsViewModel>();
        builder.RegisterType<Eltador.ViewModels.Settings.RendererWindow.DevicesSettingsViewModel>();
        builder.RegisterType<Eltador.ViewModels.Settings.RendererWindow.PreferencesSettingsViewModel>();
        builder.RegisterType<Eltador.ViewModels.Settings.RendererWindow.AuralizationLogic>().SingleInstance();
        builder.RegisterType<LoadingPanelViewModel>();
        builder.RegisterType<EltadorWindowCaptionManager>().As<IEltadorWindowCaptionManager>().SingleInstance();

        // Settings, licensing, hotkeys and the general settings window (v-settings).
        builder.RegisterType<SettingsDataProvider>().AsSelf().As<ISettingsDataProvider>().SingleInstance();
        builder.Register(c => new ProjectSettings(Path.Combine(c.Resolve<IApplicationDirectories>().LocalUserData, "ProjectSettings.json")))
            .As<IProjectSettings>().SingleInstance();
        builder.RegisterType<Eltador.Time.DateTimeProvider>().As<Eltador.Time.IDateTimeProvider>().SingleInstance();
        builder.RegisterType<ApiCaptureState>().As<IApiCaptureState>().SingleInstance();
        builder.RegisterType<LicensingViewModel>();
        builder.RegisterType<LicenseAcceptanceViewModel>();
        builder.RegisterType<LicenseAcceptanceProvider>().As<ILicenseAcceptanceProvider>().SingleInstance();
        builder.RegisterType<RenderingSettingsViewModel>();
        builder.RegisterType<NetworkSettingsViewModel>();
        builder.RegisterType<PreferencesSettingsViewModel>();
        builder.RegisterType<RevitSettingsViewModel>();
        builder.RegisterType<DeveloperSettingsViewModel>();

        // The site context (O mode): its panel and tool strip, the import dialog, the controller over
        // the document's embedded data, and the geocoding and map-data stand-ins.
        builder.Register(_ => cad.SiteLocations).As<Eltador.Cad.SiteLocations.ICadSiteLocations>().SingleInstance();
        builder.RegisterType<Eltador.GeoServices.StandIn.GeocodingStandIn>().As<Eltador.SiteContext.Geocoding.IGeocodingService>().SingleInstance();
        builder.RegisterType<Eltador.GeoServices.StandIn.SiteDataStandIn>().As<Eltador.SiteContext.MapData.ISiteDataService>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.SiteContext.SiteContextController>().As<Eltador.ViewModels.SiteContext.ISiteContextController>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.SiteContext.SiteContextPanelViewModel>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.SiteContext.SiteContextImportDialogViewModel>();
        builder.RegisterInstance(new RendererModePanels(GuiMode.SiteContext, typeof(Eltador.Views.SiteContext.SiteContextPanel), typeof(Eltador.Views.SiteContext.SiteContextContextualPanel)));

        // Batch rendering's view picker (v-site): the renderer's data of the host's views and the
        // document's visual-settings presets, both in the document's embedded data.
        builder.Register(_ => cad.Views).As<Eltador.Cad.Views.ICadViews>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.ViewManagement.EltadorViewDataManager>().As<Eltador.ViewModels.ViewManagement.IEltadorViewDataManager>().SingleInstance();
        builder.RegisterType<Eltador.EltadorSettings.VisualSettingsManager>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.UploadsMigration.UploadsMigrationState>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.Screenshot.PerspectiveViewsProvider>();
        builder.RegisterType<Eltador.ViewModels.Screenshot.ViewSelectorViewModel>();
        builder.RegisterType<Eltador.ViewModels.Screenshot.BatchRenderingViewModel>();

        // The view management (F mode, v-site): the panel with its edit panel over the host's views,
        // the renderer's camera and sun it moves (a stand-in), and the host's view list popup (Windows).
        builder.RegisterType<ViewItemViewModelAggregator>().SingleInstance();
        builder.RegisterType<ViewManagementPanelViewModel>().SingleInstance();
        builder.RegisterType<FavoriteViewNavigationHandler>().SingleInstance();
        builder.RegisterType<RendererViewCamera>().AsSelf().As<IRendererViewCamera>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.ViewManagement.Cad.ViewListViewModel>();
        builder.RegisterInstance(new RendererModePanels(GuiMode.ViewManager, typeof(Eltador.Views.ViewManagement.ViewManagementPanel), null));

        // Collaboration (v-collab): the issue panel of the Collaboration mode with its settings and
        // issue editors, and the BIM panel's views.
        builder.Register(_ => cad.EmbeddedData).As<ICadEmbeddedData>();
        builder.RegisterType<RendererActiveDocumentObserver>().As<IRendererActiveDocumentObserver>().SingleInstance();
        builder.RegisterType<BcfImporterExporter>().As<IBcfImporterExporter>().SingleInstance();
        builder.RegisterType<RendererIssueMarkers>().AsSelf().As<IRendererIssuesManager>().SingleInstance();
        builder.RegisterType<RendererCamera>().AsSelf().As<ICollaborationIssueCameraAdapter>().SingleInstance();
        builder.RegisterType<RendererThumbnailCreator>().As<IThumbnailCreator>().SingleInstance();
        builder.RegisterType<CollaborationPanelViewModel>();
        builder.RegisterType<CollaborationSettingsViewModel>();
        builder.RegisterInstance(new RendererModePanels(GuiMode.Collaboration, typeof(Eltador.Views.Collaboration.CollaborationPanel), null));
        // b19: BIM-Track for the collaboration settings, signing in with the user's account.
        builder.Register(c => new Eltador.ViewModels.BimTrack.BimTrackClient(
            Eltador.ViewModels.BimTrack.BimTrackEndpoints.UseBimTrackEndpoint(c.Resolve<IWebServiceEndpoints>()), c.Resolve<IChaosAccountManager>()))
            .As<Eltador.ViewModels.BimTrack.IBimTrackClient>().SingleInstance();

        // Light management (v-materials): the J mode's panel over the renderer's scene and its lights.
        builder.RegisterType<AssetsSceneModel>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.Assets.CadAssetOperationApplier>().As<Eltador.ViewModels.Assets.IAssetOperationApplier>();
        builder.RegisterType<EltadorScene>().SingleInstance();
        builder.RegisterType<SceneLightManagement>().As<ILightManagement>().SingleInstance();
        builder.RegisterType<LightManagementViewModel>();
        builder.RegisterType<LightManagementPanel>();
        builder.RegisterInstance(new RendererModePanels(GuiMode.LightManagement, typeof(LightManagementPanel), null));
        // Materials (v-materials): the editor and library windows the plug-in asks for, their per-document
        // view models, the library's web client, the AI material generator's page.
        builder.Register(_ => cad.Materials).As<Eltador.Cad.Materials.ICadMaterials>().SingleInstance();
        builder.RegisterType<Eltador.Views.Cosmos.CosmosBrowser>().WithParameter(TypedParameter.From(Eltador.ViewModels.Cosmos.CosmosClientType.AIMaterialGenerator))
            .Named<Eltador.Views.Cosmos.CosmosBrowser>(nameof(Eltador.ViewModels.Cosmos.CosmosClientType.AIMaterialGenerator));
        builder.RegisterType<Eltador.ViewModels.Materials.AIMaterialGenerator.AIMaterialGeneratorViewModel>();
        builder.RegisterType<Eltador.ViewModels.Materials.MaterialEditorWindowViewModel>();
        builder.RegisterType<Eltador.ViewModels.Materials.Textures.TextureSlotFileValidator>().As<Eltador.ViewModels.Materials.Textures.ITextureSlotFileValidator>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.Materials.Listing.SelectedMaterialCache>().As<Eltador.ViewModels.Materials.Listing.ISelectedMaterialCache>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.Materials.Listing.RecentlyImportedMaterialCache>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.Materials.ExchangeableExport.ExchangeableMaterialExporter>().As<Eltador.ViewModels.Materials.ExchangeableExport.IExchangeableMaterialExporter>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.MaterialLibrary.MaterialLibraryViewModel>();
        builder.Register(c => new Eltador.ViewModels.MaterialLibrary.MaterialLibraryClient(
            Eltador.ViewModels.MaterialLibrary.MaterialLibraryEndpoints.UseMaterialLibraryEndpoint(c.Resolve<IWebServiceEndpoints>()))).SingleInstance();
        builder.RegisterType<Eltador.ViewModels.MaterialLibrary.MaterialLoadingOperationManager>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.MaterialLibrary.MaterialFavoritesManager>().SingleInstance();
        builder.Register<TryGetRenderingSession>(c =>
        {
            var renderer = c.Resolve<EltadorInstance>();
            return () => renderer.IsRunning ? renderer : null;
        });
        builder.RegisterType<Eltador.Gui.WindowManagement.WindowStateStore>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.Bim.BimPanelViewModel>();
        builder.RegisterInstance(new RendererModePanels(GuiMode.Bim, typeof(Eltador.Views.Bim.BimPanel), null));
        // The scene upload to the cloud client app: the screenshot, the standalone export and the
        // scene data it hands the app (a stand-in uploading to the web-standalone service, from the integration module).
        builder.RegisterType<Eltador.Screenshot.ScreenshotExecutor>().As<Eltador.Screenshot.IScreenshotExecutor>().SingleInstance();
        builder.RegisterType<Eltador.Standalone.StandaloneExporter>().As<Eltador.Standalone.IStandaloneExporter>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.Standalone.StandaloneExportState>().SingleInstance();
        builder.RegisterType<SceneDataExporter>().SingleInstance();
        builder.RegisterType<DeletionQueue>().As<IDeletionQueue>().SingleInstance();
        // Building performance (v-bp): the panel of the N mode, its view models (one set shared by
        // the panel's tabs, the section tool and the room list), the report export, the
        // per-document storage; the analysis engine is a stand-in.
        builder.RegisterInstance(new RendererModePanels(GuiMode.BuildingPerformance, typeof(BuildingPerformancePanel), null));
        builder.RegisterType<BuildingPerformancePanel>();
        builder.RegisterType<DashboardView>();
        builder.RegisterType<RoomComfortReportPanel>();
        builder.RegisterType<ReportExportDialog>();
        builder.RegisterType<RoomListWindow>();
        builder.RegisterType<SectionToolWindow>();
        builder.RegisterType<BuildingPerformancePanelViewModel>();
        builder.RegisterType<ReportExportDialogViewModel>();
        builder.RegisterType<BuildingPerformanceSettingsViewModel>().SingleInstance();
        builder.RegisterType<ThermalComfortPanelViewModel>().SingleInstance();
        builder.RegisterType<DashboardViewModel>().SingleInstance();
        builder.RegisterType<SectionToolWindowViewModel>().SingleInstance();
        builder.RegisterType<RoomDetectionHandler>().SingleInstance();
        builder.RegisterType<BuildingPerformanceState>().SingleInstance();
        builder.RegisterType<BuildingPerformanceRoomVisualizator>().As<IBuildingPerformanceRoomVisualizator>().SingleInstance();
        builder.RegisterType<EltadorViewIdManager>().SingleInstance().IfNotRegistered(typeof(EltadorViewIdManager));
        builder.RegisterType<Eltador.EltadorSettings.Localization.LanguagesProvider>().As<Eltador.EltadorSettings.Localization.ILanguagesProvider>().SingleInstance();
        builder.RegisterType<Eltador.Renderer.RendererSettingsSetter>().SingleInstance().IfNotRegistered(typeof(Eltador.Renderer.RendererSettingsSetter));
        builder.RegisterType<ReportExportService>().As<IReportExportService>();
        builder.RegisterType<ReportExportSnapshotProvider>().As<IReportExportSnapshotProvider>().SingleInstance();
        builder.RegisterType<PdfDocumentFactory>().As<IPdfDocumentFactory>().SingleInstance();
        builder.RegisterType<XlsxExporter>().As<IXlsxExporter>().SingleInstance();
        builder.RegisterType<BuildingPerformanceStorage>().As<IBuildingPerformanceStorage>().SingleInstance();
        // i20e: the engine stand-in analyses the renderer's world, the scene's flat world.
        builder.Register(c =>
        {
            var scene = c.Resolve<EltadorScene>();
            return new BuildingPerformanceEngine(() => scene.FlatWorldHandle);
        }).AsSelf().As<IBuildingPerformanceEngine>().SingleInstance();
        builder.RegisterType<BuildingPerformanceReportGenerator>().AsSelf().As<IBuildingPerformanceReportGenerator>().SingleInstance();
        // The account, upload, help, prompt and survey views (v-settings).
        builder.RegisterType<TrialSurveyViewModel>().WithParameter("surveyLink", ExternalLinks.TrialSurvey);
        builder.RegisterType<Eltador.Views.Help.HelpPanel>().Keyed<Control>(nameof(Eltador.Views.Help.HelpPanel));
        builder.RegisterType<Eltador.ViewModels.Renderer.Help.HelpPanelViewModel>();
        builder.RegisterType<EltadorCameraProjectionState>().As<IEltadorCameraProjectionState>().AsSelf().SingleInstance();
        builder.RegisterType<FeatureFlagProvider>().As<IFeatureFlagProvider>().SingleInstance();
        builder.RegisterType<Eltador.Views.ProductPrompts.ProductPrompter>();
        builder.RegisterType<Eltador.Views.UploadsMigration.UploadMigrationDialogs>().As<Eltador.Views.UploadsMigration.IUploadMigrationDialogs>().SingleInstance();
        builder.RegisterType<Eltador.Account.Authentication.AuthenticationManager>().As<Eltador.Account.Authentication.IAuthenticationManager>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.Settings.AccountSettingsViewModel>();
        builder.Register(c =>
        {
            var accountManager = c.Resolve<IChaosAccountManager>();
            return new Eltador.Authentication.HttpProviders(c.Resolve<IHttpProvider>(), _ => Task.FromResult(accountManager.AccessToken));
        }).As<Eltador.Authentication.IHttpProviders>().SingleInstance();
        builder.Register(c => new Eltador.WebStandalone.Client.AccountWebStandaloneClient(c.Resolve<Eltador.Authentication.IHttpProviders>(),
                Eltador.WebStandalone.WebStandaloneWebServiceOptions.UseWebStandaloneEndpoint(c.Resolve<IWebServiceEndpoints>())))
            .As<Eltador.WebStandalone.Client.IAccountWebStandaloneClient>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.Uploads.WebStandaloneManagementViewModel>();
        builder.Register(c => new Eltador.WebStandalone.Client.WebStandaloneMigrationClient(c.Resolve<Eltador.Authentication.IHttpProviders>(),
                Eltador.WebStandalone.WebStandaloneWebServiceOptions.UseWebStandaloneEndpoint(c.Resolve<IWebServiceEndpoints>())))
            .As<Eltador.WebStandalone.Client.IWebStandaloneMigrationClient>().SingleInstance();
        builder.Register(c => new Eltador.Panorama.Client.PanoramaClient(c.Resolve<Eltador.Authentication.IHttpProviders>(),
                Eltador.Panorama.PanoramaWebServiceOptions.UsePanoramaEndpoint(c.Resolve<IWebServiceEndpoints>())))
            .As<Eltador.Panorama.Client.IPanoramaClient>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.Panorama.LocalPanoramas>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.Uploads.PanoramaManagementViewModel>();
        builder.RegisterType<SafeClipboard>().As<ISafeClipboard>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.UploadsMigration.UploadsMigrationDataProvider>().AsSelf()
            .As<Eltador.ViewModels.UploadsMigration.IUploadsMigrationDataProvider>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.UploadsMigration.UploadsMigrationController>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.Uploads.UploadManagementViewModel>().WithParameter("uploadsUri", ExternalLinks.CloudClientApp);
        builder.RegisterType<Eltador.ViewModels.Standalone.StandaloneExportState>().SingleInstance().IfNotRegistered(typeof(Eltador.ViewModels.Standalone.StandaloneExportState));

        // Openers (v-open): the asset library window (one instance, its catalogue browser, its custom
        // assets and the custom asset editor), the custom objects window over the host's objects.
        builder.Register(_ => cad.Assets).As<Eltador.Cad.Assets.ICadAssets>().SingleInstance();
        builder.Register(c => (IWindowProvider<Eltador.Views.Assets.Cosmos.CosmosAssetLibraryWindow>)c.Resolve<SingleInstanceWindowManager<Eltador.Views.Assets.Cosmos.CosmosAssetLibraryWindow>>());
        builder.RegisterType<Eltador.ViewModels.Assets.Cosmos.CosmosBrowserViewModel>();
        builder.RegisterType<Eltador.ViewModels.Assets.Placement.AssetPlacementController>().As<Eltador.ViewModels.Assets.Placement.IAssetPlacementController>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.Assets.Cosmos.CustomAssetLibraryViewModel>();
        builder.RegisterType<Eltador.ViewModels.Assets.AssetLibrarySourceState>().AsSelf().As<Eltador.ViewModels.Assets.IAssetLibrarySourceState>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.CustomObjects.CustomObjectsViewModel>();
        builder.RegisterType<ActiveLicenseGuard>().SingleInstance();

        // The asset library mode (L, v-assets): the side panel with the catalogue's browser, the
        // custom assets and the selection, the strip over the renderer with the scatter placement.
        builder.RegisterType<CadAssetModificator>().As<IAssetModificator>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.RendererAssetLibrary.AssetSelectionViewModel>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.RendererAssetLibrary.AssetTransformationViewModel>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.RendererAssetLibrary.AssetLibraryPanelViewModel>();
        builder.RegisterType<Eltador.ViewModels.RendererAssetLibrary.MultiAssetPlacementControlsViewModel>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.RendererAssetLibrary.Cosmos.RendererCosmosBrowserViewModel>();
        builder.RegisterInstance(new RendererModePanels(GuiMode.AssetLibrary, typeof(Eltador.Views.RendererAssetLibrary.Cosmos.RendererCosmosAssetLibraryPanel),
            typeof(Eltador.Views.RendererAssetLibrary.AssetLibraryContextualPanel)));

        // Visual settings (v-visual): the window with the document's presets and the renderer's visual
        // settings pages, their view models (the changes reach the renderer) and the paper-model filter.
        builder.RegisterType<Eltador.ViewModels.Settings.Visual.RenderingSettingsViewModel>();
        builder.RegisterType<Eltador.ViewModels.Settings.Visual.SkySettingsViewModel>();
        builder.RegisterType<Eltador.ViewModels.Settings.Visual.AtmosphereSettingsViewModel>();
        builder.RegisterType<Eltador.ViewModels.Settings.Visual.ImageSettingsViewModel>();
        builder.RegisterType<Eltador.ViewModels.Settings.Visual.CaptureSettingsViewModel>();
        builder.RegisterType<Eltador.ViewModels.Settings.Visual.SkyboxValidator>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.PaperModel.PaperModelViewModel>().SingleInstance();
        builder.RegisterType<Eltador.ViewModels.Presets.PresetsPanelViewModel>();
        // The web view on Linux (i19w): the browser engine's stand-in; ViewsModule registers the
        // Windows and macOS factories, so it is left out there.
        builder.RegisterType<Eltador.Views.WebView.StandIn.StandInWebViewFactory>().As<Eltador.Views.WebView.IWebViewFactory>().SingleInstance()
            .OnlyIf(_ => OperatingSystem.IsLinux());
        if (customObjects is not null)
        {
            builder.RegisterInstance(customObjects).As<Eltador.Cad.CustomObjects.ICadCustomObjects>();
        }
    }

    /// <summary>The feature flags the views filter by; none is set in this build.</summary>
    private sealed class FeatureFlags(IReadOnlyList<(string Name, bool IsEnabled)> features) : IFeatureFlagProviderBase
    {
        public IReadOnlyList<(string Name, bool IsEnabled)> Features { get; } = features;
    }
}
