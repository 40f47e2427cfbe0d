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
using Eltador.Cad.CustomObjects;
using Eltador.Cad.Remote;
using Eltador.ViewModels.Revit;
using Eltador.Common.Dispatching;
using Eltador.Integration;
using Eltador.Views.VideoRecording;
using Eltador.VideoRecording;
using Eltador.ViewModels.VideoRecording;
using Eltador.ViewModels.WorldTransfer;
using Eltador.ViewModels.PaperModel;
using Eltador.Views.PaperModel;
using Eltador.Time;
using Eltador.Cad.SiteLocations;
using Eltador.GeoServices.StandIn;
using Eltador.SiteContext.Geocoding;
using Eltador.SiteContext.MapData;
using Eltador.ViewModels.SiteContext;
using Eltador.Views.SiteContext;
using Eltador.Cad.Views;
using Eltador.ViewModels.UploadsMigration;
using Eltador.ViewModels.Screenshot;
using Eltador.ViewModels.ViewManagement.Cad;
using Eltador.Views.ViewManagement;
using Eltador.Views.Collaboration;
using Eltador.ViewModels.BimTrack;
using Eltador.ViewModels.Assets;
using Eltador.Cad.Materials;
using Eltador.Views.Cosmos;
using Eltador.ViewModels.Cosmos;
using Eltador.ViewModels.Materials.AIMaterialGenerator;
using Eltador.ViewModels.Materials;
using Eltador.ViewModels.Materials.Textures;
using Eltador.ViewModels.Materials.Listing;
using Eltador.ViewModels.Materials.ExchangeableExport;
using Eltador.ViewModels.MaterialLibrary;
using Eltador.Gui.WindowManagement;
using Eltador.ViewModels.Bim;
using Eltador.Views.Bim;
using Eltador.Screenshot;
using Eltador.Standalone;
using Eltador.ViewModels.Standalone;
using Eltador.EltadorSettings.Localization;
using Eltador.Views.Help;
using Eltador.ViewModels.Renderer.Help;
using Eltador.Views.ProductPrompts;
using Eltador.Views.UploadsMigration;
using Eltador.Account.Authentication;
using Eltador.ViewModels.Settings;
using Eltador.Authentication;
using Eltador.WebStandalone.Client;
using Eltador.WebStandalone;
using Eltador.ViewModels.Uploads;
using Eltador.Panorama.Client;
using Eltador.Panorama;
using Eltador.ViewModels.Panorama;
using Eltador.Cad.Assets;
using Eltador.Views.Assets.Cosmos;
using Eltador.ViewModels.Assets.Cosmos;
using Eltador.ViewModels.Assets.Placement;
using Eltador.ViewModels.CustomObjects;
using Eltador.ViewModels.RendererAssetLibrary;
using Eltador.ViewModels.RendererAssetLibrary.Cosmos;
using Eltador.Views.RendererAssetLibrary.Cosmos;
using Eltador.Views.RendererAssetLibrary;
using Eltador.ViewModels.Presets;
using Eltador.Views.WebView.StandIn;
using Eltador.Views.WebView;

namespace Eltador.Gui;

/// <summary>
/// The views and the services they resolve, over the CAD host the plug-in reaches: the windows as
/// plain types (each resolved window gets its own scope from AvaloniaContext), one window manager
/// per window type, the web-service clients, the accounts library, and the stand-ins of the licence
/// service and the renderer where those outside programs would be. The host's custom objects, which
/// ICad does not carry, and the renderer's link to the CAD (its live session), come apart.
/// </summary>
public class GuiModule(ICad cad, ILogger logger, ICadCustomObjects? customObjects = null,
    RemoteCadConsumer? consumer = null) : Module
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
        builder.RegisterType<LinkFamilyToAssetViewModel>();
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
        builder.RegisterType<AvaloniaUIThreadDispatcher>().As<IDispatcher>().SingleInstance();
        builder.RegisterInstance(new FeatureFlags([])).As<IFeatureFlagProviderBase>();

        builder.RegisterType<WebServicesEndpoints>().As<IWebServiceEndpoints>().SingleInstance();
        builder.Register(_ => new HttpProvider(null)).As<IHttpProvider>().SingleInstance();
        builder.Register(c => new VersioningClient(c.Resolve<IHttpProvider>(), c.Resolve<IWebServiceEndpoints>().UseVersioningEndpoint()))
            .As<IVersioningClient>().SingleInstance();
        builder.Register(c => new FeedbackClient(c.Resolve<IHttpProvider>(), c.Resolve<IWebServiceEndpoints>().UseFeedbackEndpoint()))
            .As<IFeedbackClient>().SingleInstance();
        builder.Register(_ => new VersionReader(typeof(AboutWindow).Assembly)).As<IVersionReader>().SingleInstance();
        builder.RegisterType<UpdateStatusProvider>().As<IUpdateStatusProvider>().SingleInstance();

        // The integration module (017/026) with the licence, accounts (016) and cloud modules it
        // registers and its startup log, and the last-rendered document over the renderer's; the
        // Chaos framework's services the accounts library takes follow.
        builder.RegisterModule<IntegrationModule>();
        builder.RegisterType<ViewportContextProvider>().As<IViewportContextProvider>().SingleInstance();
        builder.RegisterType<LastRenderedDocumentProvider>().As<ILastRenderedDocumentProvider>().SingleInstance();
        builder.RegisterType<EmptyLogSource>().As<ILogSource>().SingleInstance();
        builder.RegisterType<Chaos.FileSystem.NativeFileSystemProvider>().As<Chaos.FileSystem.IFileSystemProvider>().SingleInstance();
        builder.RegisterType<NativeTimerFactory>().As<ITimerFactory>().SingleInstance();
        builder.RegisterType<Chaos.WebServices.HttpProvider>().Keyed<Chaos.WebServices.IHttpProvider>(Chaos.WebServices.Authorization.No).SingleInstance();

        // Outside programs: the renderer (the licence service, always refusing, comes with the integration module).
        builder.RegisterType<EltadorInstance>().AsSelf().As<IEltadorInstance>().SingleInstance();
        builder.RegisterType<HmdState>().As<IHmdState>().SingleInstance();
        builder.RegisterType<RendererSurface>().Keyed<Control>("RendererSurface");

        builder.RegisterType<CadRequestOpeners>().SingleInstance();

        // Video export: the export dialog, its settings and the renderer settings it pushes.
        builder.RegisterType<RendererSettingsSetter>().SingleInstance();
        builder.RegisterType<VideoExportViewModel>().AsSelf().AsImplementedInterfaces();
        builder.RegisterType<Eltador.Progress.ProgressInfo>().As<IProgressInfo>();
        // The video mode (V): the path editor panel and the timeline strip share one path editor
        // view model over the path, whose keyframes record the renderer's camera.
        builder.RegisterType<VideoPathEditor>().As<IVideoEditor>().SingleInstance();
        builder.Register(c => c.Resolve<RendererCamera>()).As<IRendererCamera>();
        builder.RegisterType<VideoEditorViewModel>().SingleInstance();
        builder.RegisterType<LiveUpdatesState>().As<ILiveUpdatesState>().SingleInstance();
        builder.RegisterInstance(new RendererModePanels(GuiMode.Video, typeof(VideoEditPanel), typeof(VideoTimelinePanel)));
        // The paper model's custom selection: its strip over the renderer while the user
        // picks objects in the viewport, and the picks it applies or discards.
        builder.RegisterType<PaperModelCustomizationState>().SingleInstance();
        builder.RegisterInstance(new RendererModePanels(GuiMode.CustomSelection, null, typeof(PaperModelCustomizationContextualPanel)));
        // The renderer window's own settings: their view models.
        builder.RegisterType<Eltador.ViewModels.Settings.RendererWindow.CustomizationSettingsViewModel>();
        builder.RegisterType<Eltador.ViewModels.Settings.RendererWindow.DevicesSettingsViewModel>();
        builder.RegisterType<Eltador.ViewModels.Settings.RendererWindow.PreferencesSettingsViewModel>();
        builder.RegisterType<Eltador.ViewModels.Settings.RendererWindow.AuralizationLogic>().SingleInstance();
        builder.RegisterType<LoadingPanelViewModel>();
        builder.RegisterType<EltadorWindowCaptionManager>().As<IEltadorWindowCaptionManager>().SingleInstance();

        // Settings, licensing, hotkeys and the general settings window.
        builder.RegisterType<SettingsDataProvider>().AsSelf().As<ISettingsDataProvider>().SingleInstance();
        builder.Register(c => new ProjectSettings(Path.Combine(c.Resolve<IApplicationDirectories>().LocalUserData, "ProjectSettings.json")))
            .As<IProjectSettings>().SingleInstance();
        builder.RegisterType<DateTimeProvider>().As<Eltador.Time.IDateTimeProvider>().SingleInstance();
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
        builder.Register(_ => cad.SiteLocations).As<ICadSiteLocations>().SingleInstance();
        builder.RegisterType<GeocodingStandIn>().As<IGeocodingService>().SingleInstance();
        builder.RegisterType<SiteDataStandIn>().As<ISiteDataService>().SingleInstance();
        builder.RegisterType<SiteContextController>().As<ISiteContextController>().SingleInstance();
        builder.RegisterType<SiteContextPanelViewModel>().SingleInstance();
        builder.RegisterType<SiteContextImportDialogViewModel>();
        builder.RegisterInstance(new RendererModePanels(GuiMode.SiteContext, typeof(SiteContextPanel), typeof(SiteContextContextualPanel)));

        // Batch rendering's view picker: the renderer's data of the host's views and the
        // document's visual-settings presets, both in the document's embedded data.
        builder.Register(_ => cad.Views).As<ICadViews>().SingleInstance();
        builder.RegisterType<EltadorViewDataManager>().As<IEltadorViewDataManager>().SingleInstance();
        builder.RegisterType<VisualSettingsManager>().SingleInstance();
        builder.RegisterType<UploadsMigrationState>().SingleInstance();
        builder.RegisterType<PerspectiveViewsProvider>();
        builder.RegisterType<ViewSelectorViewModel>();
        builder.RegisterType<BatchRenderingViewModel>();

        // The view management (F): the panel with its edit panel over the host's views,
        // the renderer's camera and sun it moves (a stand-in), and the host's view list popup (Windows).
        builder.RegisterType<ViewItemViewModelAggregator>().SingleInstance();
        builder.RegisterType<ViewManagementPanelViewModel>().SingleInstance();
        builder.RegisterType<FavoriteViewNavigationHandler>().SingleInstance();
        builder.RegisterType<RendererViewCamera>().AsSelf().As<IRendererViewCamera>().SingleInstance();
        builder.RegisterType<ViewListViewModel>();
        builder.RegisterInstance(new RendererModePanels(GuiMode.ViewManager, typeof(ViewManagementPanel), null));

        // Collaboration: the issue panel of the Collaboration mode with its settings and
        // issue editors, and the BIM panel's views.
        builder.Register(_ => cad.EmbeddedData).As<ICadEmbeddedData>();
        builder.RegisterType<RendererActiveDocumentObserver>().As<IRendererActiveDocumentObserver>().SingleInstance();
        builder.RegisterType<BcfImporterExporter>().As<IBcfImporterExporter>().SingleInstance();
        builder.RegisterType<RendererIssueMarkers>().AsSelf().As<IRendererIssuesManager>().SingleInstance();
        builder.RegisterType<RendererCamera>().AsSelf().As<ICollaborationIssueCameraAdapter>().SingleInstance();
        builder.RegisterType<RendererThumbnailCreator>().As<IThumbnailCreator>().SingleInstance();
        builder.RegisterType<CollaborationPanelViewModel>();
        builder.RegisterType<CollaborationSettingsViewModel>();
        builder.RegisterInstance(new RendererModePanels(GuiMode.Collaboration, typeof(CollaborationPanel), null));
        // BIM-Track for the collaboration settings, signing in with the user's account.
        builder.Register(c => new BimTrackClient(
            BimTrackEndpoints.UseBimTrackEndpoint(c.Resolve<IWebServiceEndpoints>()), c.Resolve<IChaosAccountManager>()))
            .As<IBimTrackClient>().SingleInstance();

        // Light management: the J mode's panel over the renderer's scene and its lights.
        builder.RegisterType<AssetsSceneModel>().SingleInstance();
        builder.RegisterType<CadAssetOperationApplier>().As<IAssetOperationApplier>();
        builder.RegisterType<EltadorScene>().SingleInstance();
        builder.RegisterType<SceneLightManagement>().As<ILightManagement>().SingleInstance();
        builder.RegisterType<LightManagementViewModel>();
        builder.RegisterType<LightManagementPanel>();
        builder.RegisterInstance(new RendererModePanels(GuiMode.LightManagement, typeof(LightManagementPanel), null));
        // Materials: the editor and library windows the plug-in asks for, their per-document
        // view models, the library's web client, the AI material generator's page.
        builder.Register(_ => cad.Materials).As<ICadMaterials>().SingleInstance();
        builder.RegisterType<CosmosBrowser>().WithParameter(TypedParameter.From(CosmosClientType.AIMaterialGenerator))
            .Named<CosmosBrowser>(nameof(CosmosClientType.AIMaterialGenerator));
        builder.RegisterType<AIMaterialGeneratorViewModel>();
        builder.RegisterType<MaterialEditorWindowViewModel>();
        builder.RegisterType<TextureSlotFileValidator>().As<ITextureSlotFileValidator>().SingleInstance();
        builder.RegisterType<SelectedMaterialCache>().As<ISelectedMaterialCache>().SingleInstance();
        builder.RegisterType<RecentlyImportedMaterialCache>().SingleInstance();
        builder.RegisterType<ExchangeableMaterialExporter>().As<IExchangeableMaterialExporter>().SingleInstance();
        builder.RegisterType<MaterialLibraryViewModel>();
        builder.Register(c => new MaterialLibraryClient(
            MaterialLibraryEndpoints.UseMaterialLibraryEndpoint(c.Resolve<IWebServiceEndpoints>()))).SingleInstance();
        builder.RegisterType<MaterialLoadingOperationManager>().SingleInstance();
        builder.RegisterType<MaterialFavoritesManager>().SingleInstance();
        builder.Register<TryGetRenderingSession>(c =>
        {
            var renderer = c.Resolve<EltadorInstance>();
            return () => renderer.IsRunning ? renderer : null;
        });
        builder.RegisterType<WindowStateStore>().SingleInstance();
        builder.RegisterType<BimPanelViewModel>();
        builder.RegisterInstance(new RendererModePanels(GuiMode.Bim, typeof(BimPanel), null));
        // The scene upload to the cloud client app: the screenshot, the standalone export and the
        // scene data it hands the app (a stand-in uploading to the web-standalone service, from the integration module).
        builder.RegisterType<ScreenshotExecutor>().As<IScreenshotExecutor>().SingleInstance();
        builder.RegisterType<StandaloneExporter>().As<IStandaloneExporter>().SingleInstance();
        builder.RegisterType<StandaloneExportState>().SingleInstance();
        builder.RegisterType<SceneDataExporter>().SingleInstance();
        builder.RegisterType<DeletionQueue>().As<IDeletionQueue>().SingleInstance();
        // Building performance: the panel of the N mode, its view models (one set shared by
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
        builder.RegisterType<LanguagesProvider>().As<ILanguagesProvider>().SingleInstance();
        builder.RegisterType<RendererSettingsSetter>().SingleInstance().IfNotRegistered(typeof(RendererSettingsSetter));
        builder.RegisterType<ReportExportService>().As<IReportExportService>();
        builder.RegisterType<ReportExportSnapshotProvider>().As<IReportExportSnapshotProvider>().SingleInstance();
        builder.RegisterType<PdfDocumentFactory>().As<IPdfDocumentFactory>().SingleInstance();
        builder.RegisterType<XlsxExporter>().As<IXlsxExporter>().SingleInstance();
        builder.RegisterType<BuildingPerformanceStorage>().As<IBuildingPerformanceStorage>().SingleInstance();
        // Building performance: the engine stand-in analyses the renderer's world, the scene's flat world.
        builder.Register(c =>
        {
            var scene = c.Resolve<EltadorScene>();
            return new BuildingPerformanceEngine(() => scene.FlatWorldHandle);
        }).AsSelf().As<IBuildingPerformanceEngine>().SingleInstance();
        builder.RegisterType<BuildingPerformanceReportGenerator>().AsSelf().As<IBuildingPerformanceReportGenerator>().SingleInstance();
        // The account, upload, help, prompt and survey views.
        builder.RegisterType<TrialSurveyViewModel>().WithParameter("surveyLink", ExternalLinks.TrialSurvey);
        builder.RegisterType<HelpPanel>().Keyed<Control>(nameof(HelpPanel));
        builder.RegisterType<HelpPanelViewModel>();
        builder.RegisterType<EltadorCameraProjectionState>().As<IEltadorCameraProjectionState>().AsSelf().SingleInstance();
        builder.RegisterType<FeatureFlagProvider>().As<IFeatureFlagProvider>().SingleInstance();
        builder.RegisterType<ProductPrompter>();
        builder.RegisterType<UploadMigrationDialogs>().As<IUploadMigrationDialogs>().SingleInstance();
        builder.RegisterType<AuthenticationManager>().As<IAuthenticationManager>().SingleInstance();
        builder.RegisterType<AccountSettingsViewModel>();
        builder.Register(c =>
        {
            var accountManager = c.Resolve<IChaosAccountManager>();
            return new HttpProviders(c.Resolve<IHttpProvider>(), _ => Task.FromResult(accountManager.AccessToken));
        }).As<IHttpProviders>().SingleInstance();
        builder.Register(c => new AccountWebStandaloneClient(c.Resolve<IHttpProviders>(),
                WebStandaloneWebServiceOptions.UseWebStandaloneEndpoint(c.Resolve<IWebServiceEndpoints>())))
            .As<IAccountWebStandaloneClient>().SingleInstance();
        builder.RegisterType<WebStandaloneManagementViewModel>();
        builder.Register(c => new WebStandaloneMigrationClient(c.Resolve<IHttpProviders>(),
                WebStandaloneWebServiceOptions.UseWebStandaloneEndpoint(c.Resolve<IWebServiceEndpoints>())))
            .As<IWebStandaloneMigrationClient>().SingleInstance();
        builder.Register(c => new PanoramaClient(c.Resolve<IHttpProviders>(),
                PanoramaWebServiceOptions.UsePanoramaEndpoint(c.Resolve<IWebServiceEndpoints>())))
            .As<IPanoramaClient>().SingleInstance();
        builder.RegisterType<LocalPanoramas>().SingleInstance();
        builder.RegisterType<PanoramaManagementViewModel>();
        builder.RegisterType<SafeClipboard>().As<ISafeClipboard>().SingleInstance();
        builder.RegisterType<UploadsMigrationDataProvider>().AsSelf()
            .As<IUploadsMigrationDataProvider>().SingleInstance();
        builder.RegisterType<UploadsMigrationController>().SingleInstance();
        builder.RegisterType<UploadManagementViewModel>().WithParameter("uploadsUri", ExternalLinks.CloudClientApp);
        builder.RegisterType<StandaloneExportState>().SingleInstance().IfNotRegistered(typeof(StandaloneExportState));

        // Openers: the asset library window (one instance, its catalogue browser, its custom
        // assets and the custom asset editor), the custom objects window over the host's objects.
        builder.Register(_ => cad.Assets).As<ICadAssets>().SingleInstance();
        builder.Register(c => (IWindowProvider<CosmosAssetLibraryWindow>)c.Resolve<SingleInstanceWindowManager<CosmosAssetLibraryWindow>>());
        builder.RegisterType<CosmosBrowserViewModel>();
        builder.RegisterType<AssetPlacementController>().As<IAssetPlacementController>().SingleInstance();
        builder.RegisterType<CustomAssetLibraryViewModel>();
        builder.RegisterType<AssetLibrarySourceState>().AsSelf().As<IAssetLibrarySourceState>().SingleInstance();
        builder.RegisterType<CustomObjectsViewModel>();
        builder.RegisterType<ActiveLicenseGuard>().SingleInstance();

        // The asset library mode (L): the side panel with the catalogue's browser, the
        // custom assets and the selection, the strip over the renderer with the scatter placement.
        builder.RegisterType<CadAssetModificator>().As<IAssetModificator>().SingleInstance();
        builder.RegisterType<AssetLibraryAssets>().SingleInstance();
        builder.RegisterType<AssetSelectionViewModel>().SingleInstance();
        builder.RegisterType<AssetTransformationViewModel>().SingleInstance();
        builder.RegisterType<AssetLibraryPanelViewModel>();
        builder.RegisterType<MultiAssetPlacementControlsViewModel>().SingleInstance();
        builder.RegisterType<RendererCosmosBrowserViewModel>();
        builder.RegisterInstance(new RendererModePanels(GuiMode.AssetLibrary, typeof(RendererCosmosAssetLibraryPanel),
            typeof(AssetLibraryContextualPanel)));

        // Visual settings: the window with the document's presets and the renderer's visual
        // settings pages, their view models (the changes reach the renderer) and the paper-model filter.
        builder.RegisterType<Eltador.ViewModels.Settings.Visual.RenderingSettingsViewModel>();
        builder.RegisterType<Eltador.ViewModels.Settings.Visual.SkySettingsViewModel>();
        builder.RegisterType<Eltador.ViewModels.Settings.Visual.AtmosphereSettingsViewModel>();
        builder.RegisterType<Eltador.ViewModels.Settings.Visual.ImageSettingsViewModel>();
        builder.RegisterType<Eltador.ViewModels.Settings.Visual.CaptureSettingsViewModel>();
        builder.RegisterType<Eltador.ViewModels.Settings.Visual.SkyboxValidator>().SingleInstance();
        builder.RegisterType<PaperModelViewModel>().SingleInstance();
        builder.RegisterType<PresetsPanelViewModel>();
        // The web view on Linux: the browser engine's stand-in; ViewsModule registers the
        // Windows and macOS factories, so it is left out there.
        builder.RegisterType<StandInWebViewFactory>().As<IWebViewFactory>().SingleInstance()
            .OnlyIf(_ => OperatingSystem.IsLinux());
        if (customObjects is not null)
        {
            builder.RegisterInstance(customObjects).As<ICadCustomObjects>();
        }
    }

    /// <summary>The feature flags the views filter by; none is set in this build.</summary>
    private sealed class FeatureFlags(IReadOnlyList<(string Name, bool IsEnabled)> features) : IFeatureFlagProviderBase
    {
        public IReadOnlyList<(string Name, bool IsEnabled)> Features { get; } = features;
    }
}
