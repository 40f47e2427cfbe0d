/*
 * Wires the views layer into Autofac: it pulls in the Avalonia context and theme modules, then
 * registers window, panel and control types, then UI-side services and adapters. Most types keep
 * Autofac's default per-dependency lifetime, so each resolve builds a fresh control. Shared
 * objects such as the input handlers, the themes and two of the Cosmos browsers are singletons.
 * Theme objects are constructed through the Avalonia UI dispatcher, so resolving them from another
 * thread still creates them on the UI thread. A build callback initialises the feature-flag helper
 * once the container exists.
 */
using Autofac;
using Eltador.Common;
using Eltador.FeatureFlags;
using Eltador.Integration.Common;
using Eltador.Views.Assets;
using Eltador.Views.Assets.Cosmos;
using Eltador.Views.Bim;
using Eltador.Views.CloudCollaboration;
using Eltador.Views.Collaboration;
using Eltador.Views.CustomAssetEditor;
using Eltador.Views.CustomAssetEditor.Settings;
using Eltador.Views.CustomObjects;
using Eltador.Views.Feedback;
using Eltador.Views.GeneralSettings;
using Eltador.Views.Help;
using Eltador.Views.Hotkeys;
using Eltador.Views.LicenseAcknowledgement;
using Eltador.Views.Licensing;
using Eltador.Views.MaterialLibrary;
using Eltador.Views.Materials;
using Eltador.Views.Materials.AIMaterialGenerator;
using Eltador.Views.Materials.Listing;
using Eltador.Views.Materials.Textures;
using Eltador.Views.PaperModel;
using Eltador.Views.RendererAssetLibrary;
using Eltador.Views.RendererAssetLibrary.Cosmos;
using Eltador.Views.RendererInput;
using Eltador.Views.Revit;
using Eltador.Views.Screenshot;
using Eltador.Views.Settings;
using Eltador.Views.Settings.Account;
using Eltador.Views.Settings.Presets;
using Eltador.Views.Settings.RendererWindow;
using Eltador.Views.Settings.Visual;
using Eltador.Views.SiteContext;
using Eltador.Views.UploadsMigration;
using Eltador.Views.Veras;
using Eltador.Views.VideoRecording;
using Eltador.Views.ViewManagement;
using Eltador.Views.ViewManagement.Cad;
using Eltador.Views.VrayScene;
using Eltador.Views.WebView;
using Eltador.Views.WebView.CloudCollaboration;

namespace Eltador.Views;

public sealed class ViewsModule : Autofac.Module
{
    /// <inheritdoc />
    protected override void Load(ContainerBuilder builder)
    {
        // Registering ViewsModule therefore also brings in the Avalonia context module and the
        // theme registrations with their build-time resource injection.
        builder.RegisterModule<AvaloniaContext.Module>();
        builder.RegisterModule<ViewThemesModule>();

        // Resolution happens against the finished container, so views registered here may depend
        // on services registered in the following call.
        RegisterViews(builder);

        RegisterServices(builder);
    }

    /// <summary>
    /// Types are registered as themselves with the default instance-per-dependency lifetime unless
    /// marked otherwise, so each Resolve or constructor dependency gets a new window or control.
    /// </summary>
    private static void RegisterViews(ContainerBuilder builder)
    {
        builder.RegisterType<AboutWindow>();
        builder.RegisterType<DocumentSelectWindow>();
        builder.RegisterType<FeedbackWindow>();
        builder.RegisterType<FirstStepsWindow>();
        builder.RegisterType<UpdateAvailableWindow>();
        builder.RegisterType<RendererToastOverlayWindow>();
        builder.RegisterType<ToastOverlayWindow>();

        builder.RegisterType<Assets.InvalidDirectoryDialog>();
        builder.RegisterType<Assets.OngoingPlacementWindow>();

        builder.RegisterType<Assets.Cosmos.CosmosAssetLibraryWindow>();
        builder.RegisterType<Assets.Cosmos.CustomAssetLibraryPanel>();

        builder.RegisterType<RendererAssetLibrary.Cosmos.RendererCosmosAssetLibraryPanel>();

        // The same CosmosBrowser type is registered three times, each keyed by name and given a
        // different CosmosClientType through a TypedParameter. Consumers must resolve by name, for
        // example ResolveNamed<CosmosBrowser>("AssetLibrary"), because none of these registrations
        // is the unnamed default. The asset-library and renderer-asset-library browsers are
        // singletons, so repeated lookups of either name return one shared instance.
        builder.RegisterType<Cosmos.CosmosBrowser>().WithParameter(TypedParameter.From(Eltador.ViewModels.Cosmos.CosmosClientType.AssetLibrary))
            .Named<Cosmos.CosmosBrowser>("AssetLibrary").SingleInstance();
        builder.RegisterType<Cosmos.CosmosBrowser>()
            .WithParameter(TypedParameter.From(Eltador.ViewModels.Cosmos.CosmosClientType.RendererAssetLibrary))
            .Named<Cosmos.CosmosBrowser>("RendererAssetLibrary").SingleInstance();
        // Unlike the two above, this browser has no SingleInstance, so each named resolve
        // constructs a new one.
        builder.RegisterType<Cosmos.CosmosBrowser>()
            .WithParameter(TypedParameter.From(Eltador.ViewModels.Cosmos.CosmosClientType.AIMaterialGenerator))
            .Named<Cosmos.CosmosBrowser>("AIMaterialGenerator");

        builder.RegisterType<Bim.BimElementDetail>();
        builder.RegisterType<Bim.BimGeometryList>();
        builder.RegisterType<Bim.BimPanel>();

        builder.RegisterType<CloudCollaborationExportDialog>();
        builder.RegisterType<SceneUploadDialog>();

        builder.RegisterType<CollaborationIssueBimTrackView>();
        builder.RegisterType<CollaborationIssueEmbeddedView>();
        builder.RegisterType<CollaborationIssueView>();
        builder.RegisterType<CollaborationPanel>();
        builder.RegisterType<CollaborationSettingsWindow>();
        builder.RegisterType<CollaborationUserControl>();
        builder.RegisterType<ProjectSelect>();

        builder.RegisterType<CustomAssetEditorModalMessage>();

        builder.RegisterType<CustomObjectsWindow>();
        builder.RegisterType<ExternalDocumentEditControl>();
        builder.RegisterType<LightEditControl>();
        builder.RegisterType<SoundEditControl>();

        builder.RegisterType<TrialSurveyWindow>();

        builder.RegisterType<DeveloperSettings>();
        builder.RegisterType<GeneralSettingsWindow>();
        builder.RegisterType<NetworkSettings>();
        builder.RegisterType<PreferencesSettings>();
        builder.RegisterType<RendererSettings>();
        builder.RegisterType<RevitSettingsTab>();

        builder.RegisterType<HelpPanel>();

        builder.RegisterType<HotKeySelector>();

        builder.RegisterType<LicenseAcknowledgementWindow>();

        builder.RegisterType<ChaosSignInRequiredOverlay>();
        builder.RegisterType<LicenseAcceptanceWindow>();
        builder.RegisterType<LicensingWindow>();
        builder.RegisterType<LicenseOverlayControl>();

        builder.RegisterType<ImportedTexturePathWindow>();

        builder.RegisterType<MaterialLibraryWindow>();

        builder.RegisterType<AlbedoMaterialEditor>();
        builder.RegisterType<BumpMaterialEditor>();
        builder.RegisterType<CarpetMaterialEditor>();
        builder.RegisterType<GlassMaterialEditor>();
        builder.RegisterType<GrassMaterialEditor>();
        builder.RegisterType<IlluminationMaterialEditor>();
        builder.RegisterType<MaterialEditor>();
        builder.RegisterType<MaterialEditorWindow>();
        builder.RegisterType<MaterialPreview>();
        builder.RegisterType<MaterialTextureOverwriteConfirmationDialog>();
        builder.RegisterType<ReflectiveMaterialEditor>();
        builder.RegisterType<ReplaceExistingMaterialWindow>();
        builder.RegisterType<TexturePreview>();
        builder.RegisterType<TransparencyMaterialEditor>();
        builder.RegisterType<WaterMaterialEditor>();
        
        builder.RegisterType<AIMaterialGeneratorWindow>();

        builder.RegisterType<MaterialList>();
        builder.RegisterType<TextureSettings>();

        builder.RegisterType<PaperModelCustomizationContextualPanel>();

        builder.RegisterType<AssetInstanceGroupHeaderPanel>();
        builder.RegisterType<AssetInstanceGroupDetailPanel>();
        builder.RegisterType<AssetLibraryContextualPanel>();
        builder.RegisterType<AssetLibraryPromptWindow>();
        builder.RegisterType<AssetSelectionHeaderPanel>();
        builder.RegisterType<AssetSelectionDetailPanel>();
        builder.RegisterType<AssetSelectionPanel>();
        builder.RegisterType<CustomAssetEditorBlockingWindow>();

        builder.RegisterType<MultiAssetPlacementControls>();

        builder.RegisterType<LinkFamilyToAssetWindow>();
        // Both input handlers are singletons, so every view that depends on them receives the same
        // instance.
        builder.RegisterType<KeyInputHandler>().SingleInstance();
        builder.RegisterType<InputDeviceHandler>().SingleInstance();

        builder.RegisterType<BatchRenderingDialog>();
        builder.RegisterType<ViewSelectorControl>();

        builder.RegisterType<ColorPicker>();
        builder.RegisterType<SettingsExportFailedView>();

        builder.RegisterType<AccountSettingsWindow>();
        builder.RegisterType<PanoramaManagement>();
        builder.RegisterType<PanoramaReplaceWindow>();
        builder.RegisterType<PanoramaTile>();
        builder.RegisterType<UploadManagement>();
        builder.RegisterType<WebStandaloneManagement>();
        builder.RegisterType<WebStandaloneReplaceWindow>();
        builder.RegisterType<WebStandaloneTile>();

        builder.RegisterType<PresetRenamer>();
        builder.RegisterType<PresetsPanel>();

        builder.RegisterType<EltadorWindowSettings>();

        builder.RegisterType<AtmosphereSettings>();
        builder.RegisterType<CaptureSettings>();
        builder.RegisterType<ImageSettings>();
        builder.RegisterType<RenderingSettings>();
        builder.RegisterType<SkySettings>();
        builder.RegisterType<VisualSettingsWindow>();
        builder.RegisterType<PaperModelSettings>();

        builder.RegisterType<RemoveSiteContextPrompt>();
        builder.RegisterType<SiteContextContextualPanel>();
        builder.RegisterType<SiteContextImportDialog>();
        builder.RegisterType<SiteContextMap>();
        builder.RegisterType<SiteContextPanel>();

        builder.RegisterType<UploadMigrationFailedPrompt>();
        builder.RegisterType<UploadsMigrationPrompt>();

        builder.RegisterType<VerasWindow>();
        builder.RegisterType<Timeline>();
        builder.RegisterType<TimerPopup>();
        builder.RegisterType<VideoEditPanel>();
        builder.RegisterType<VideoExportWindow>();
        builder.RegisterType<VideoTimelinePanel>();

        builder.RegisterType<ViewEditPanel>();
        builder.RegisterType<ViewManagementPanel>();
        builder.RegisterTypeForWindows(typeof(ViewListWindow));

        builder.RegisterType<VrayExportLimitationsDialog>();
        builder.RegisterType<VraySceneDialog>();
    }

    /// <summary>
    /// Registers non-visual helpers, adapters and view-model-side services, most of them exposed
    /// through the interfaces that consumers depend on.
    /// </summary>
    private static void RegisterServices(ContainerBuilder builder)
    {
        // AsImplementedInterfaces exposes the dispatcher only through its interfaces, not as the
        // concrete type. Without SingleInstance, each resolve creates a new instance.
        builder.RegisterType<AvaloniaUIThreadDispatcher>().AsImplementedInterfaces();

        builder.RegisterType<Keyboard.EltadorKeyboard>().As<Eltador.ViewModels.IEltadorKeyboard>().SingleInstance();
        builder.RegisterType<ShellExecutor>();
        // This is an open generic registration, so SingleInstanceWindowManager<T> for any
        // requested T resolves as itself and as its implemented interfaces closed over T. No
        // lifetime is set, so each resolve creates a new manager.
        builder.RegisterGeneric(typeof(SingleInstanceWindowManager<>)).AsSelf().AsImplementedInterfaces();

        builder.RegisterType<TagControlItemViewModel>();

        // The callback runs after the container is built. It uses Resolve rather than
        // ResolveOptional, so building throws if no IFeatureFlagProvider is registered.
        builder.RegisterBuildCallback(s => {
            IsFeatureFlagEnabled.Initialize(s.Resolve<IFeatureFlagProvider>());
        });

        // Dispatcher.UIThread.Invoke runs the constructor synchronously on the UI thread and
        // blocks the resolving thread until it returns. When the resolve already happens on the UI
        // thread, the delegate runs inline. Because of SingleInstance, this construction happens
        // once per container. A background resolve must not occur while the UI thread is itself
        // waiting on that background thread.
        builder.Register(c => {
                return Avalonia.Threading.Dispatcher.UIThread.Invoke(() => {
                    return new AssetsTheme();
                });
            })
            .As<Eltador.ViewModels.Assets.IAssetsTheme>()
            .SingleInstance();
        // The converter is reachable only as ICategoryIconResources and is shared.
        builder.RegisterType<CategoryIconConverter>().As<Eltador.ViewModels.Assets.ICategoryIconResources>().SingleInstance();
        builder.RegisterType<CustomAssetEditorBehavior>();
        builder.RegisterType<TileLayoutingBehavior>();

        // One controller is shared by every consumer that requests the concrete type.
        builder.RegisterType<CustomAssetEditorController>().AsSelf().SingleInstance();

        builder.RegisterType<CustomAssetSettings>();
        builder.RegisterType<CustomAssetSettingsManager>().As<ICustomAssetSettingsManager>().SingleInstance();

        builder.RegisterType<CustomerSatisfactionSurveyProvider>().As<ICustomerSatisfactionSurveyProvider>().SingleInstance();

        builder.RegisterType<AdditionalSettingsProvider>();

        // InstancePerDependency is already Autofac's default; stating it here makes explicit that
        // each consumer gets its own helper.
        builder.RegisterType<HotKeySelectionHelper>().As<IHotKeySelectHelper>().InstancePerDependency();

        builder.RegisterType<LicenseAcknowledgementViewModel>();

        // Both license services are singletons, so all consumers share one instance of each.
        builder.RegisterType<LicenseExpirationChecker>().As<ILicenseExpirationChecker>().SingleInstance();
        builder.RegisterType<LicenseLogic>().As<License.ILicenseLogic>().SingleInstance();

        builder.RegisterType<AssetPlacementUiCommands>();

        builder.RegisterType<AccountIconProvider>().AsSelf().SingleInstance();
        // AsSelfAndImplementedInterfaces lets these comparers be injected either as the concrete
        // type or through any interface they implement.
        builder.RegisterType<ProjectViewModelComparer>().AsSelfAndImplementedInterfaces();
        builder.RegisterType<PresetRenamer.PresetComparer>().AsSelfAndImplementedInterfaces();

        builder.RegisterType<DocumentAccess>().AsSelfAndImplementedInterfaces();

        // This uses the same UI-thread, single-instance construction as the assets theme above.
        builder.Register(c => {
                return Avalonia.Threading.Dispatcher.UIThread.Invoke(() => {
                    return new SiteContextTheme();
                });
            })
            .As<Eltador.ViewModels.SiteContext.ISiteContextTheme>()
            .SingleInstance();

        // The dialogs are reachable only through their interfaces.
        builder.RegisterType<UploadMigrationDialogs>().AsImplementedInterfaces();

        builder.RegisterType<VerasCommunicationHandler>().AsImplementedInterfaces().SingleInstance();

        // Capture state and the path file manager are singletons shared across video views.
        // VideoExporter and VideoExportViewModel are created anew on each resolve.
        builder.RegisterType<VideoCaptureState>().SingleInstance();
        builder.RegisterType<VideoExporter>();
        builder.RegisterType<VideoExportViewModel>().AsSelfAndImplementedInterfaces();
        builder.RegisterType<VideoPathFileManager>().SingleInstance();

        // Two candidate factory types are passed, and the helper's selection decides which one
        // backs IWebViewFactory.
        builder.RegisterTypeForSupportedOS(typeof(WebView2Factory), typeof(WkWebViewFactory)).As<IWebViewFactory>();

        // Unlike VerasCommunicationHandler, this handler is not a singleton, so each consumer of
        // its interfaces gets its own instance.
        builder.RegisterType<CloudCollaborationCommunicationHandler>().AsImplementedInterfaces();
    }
}
