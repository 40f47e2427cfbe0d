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
using Eltador.Views.LicenseAcknowledgement;
using Eltador.Views.Licensing;
using Eltador.Views.RendererInput;
using Eltador.Hmd;
using Eltador.FileSystem;
using Eltador.SystemInformation;
using Eltador.Progress;
using Eltador.ViewModels.ViewManagement;
using Avalonia.Controls;
using Eltador.EltadorSettings;
using Eltador.FileSystem;
using Eltador.License;
using Eltador.SystemInformation;
using Eltador.ViewModels.GeneralSettings;
using Eltador.ViewModels.License;
using Eltador.ViewModels.Licensing;
using Eltador.ViewModels.Renderer;
using Eltador.Views.GeneralSettings;
using Eltador.Views.Hotkeys;

namespace Eltador.Gui;

/// <summary>
/// The views and the services they resolve, over the CAD host the plug-in reaches: the windows as
/// plain types (each resolved window gets its own scope from AvaloniaContext), one window manager
/// per window type, the web-service clients, the accounts library, and the stand-ins of the licence
/// service and the renderer where those outside programs would be.
/// </summary>
public class GuiModule(ICad cad, ILogger logger) : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterModule<AvaloniaContext.Module>();

        builder.RegisterType<AboutWindow>();
        builder.RegisterType<UpdateAvailableWindow>();
        builder.RegisterType<FeedbackWindow>();
        builder.RegisterType<DocumentSelectWindow>();
        builder.RegisterType<LicenseAcknowledgementWindow>();
        builder.RegisterType<LicenseOverlayControl>();
        builder.RegisterGeneric(typeof(SingleInstanceWindowManager<>)).SingleInstance();

        // The renderer window with the GUI modes, and the renderer's keys.
        builder.RegisterType<RendererWindow>();
        builder.Register(c => c.Resolve<SingleInstanceWindowManager<RendererWindow>>().CurrentWindow)
            .As<IRendererWindow>().As<IRendererProgressOverlay>().ExternallyOwned();
        builder.RegisterType<ApplicationState>().As<IApplicationState>().SingleInstance();
        builder.RegisterType<KeyInputHandler>().SingleInstance();
        builder.RegisterType<InputDeviceHandler>().SingleInstance();
        builder.RegisterType<ViewExportManager>().As<IViewExportManager>().SingleInstance();
        builder.RegisterType<ToastNotificationService>().As<IToastNotificationService>().SingleInstance();
        builder.RegisterType<GraphicsDriversRecommendation>();
        builder.RegisterType<Eltador.Views.Revit.LinkFamilyToAssetWindow>();
        builder.RegisterType<Eltador.ViewModels.Revit.LinkFamilyToAssetViewModel>();
        builder.RegisterType<ComputerStatsInquirer>().As<IComputerStatsInquirer>().SingleInstance();
        builder.RegisterType<SkyboxProvider>().SingleInstance();
        builder.RegisterType<ApplicationDirectories>().As<IApplicationDirectories>().SingleInstance();
        builder.RegisterType<NativeFileSystemProvider>().As<IFileSystemProvider>().SingleInstance();

        builder.RegisterType<LicenseAcknowledgementViewModel>();
        builder.RegisterType<FeedbackViewModel>();
        builder.RegisterType<DocumentSelectViewModel>().SingleInstance();

        builder.RegisterInstance(cad).As<ICad>();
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

        // The accounts library (016) with the Chaos framework's services it takes.
        builder.RegisterModule<UlaModule>();
        builder.RegisterType<EmptyLogSource>().As<ILogSource>().SingleInstance();
        builder.RegisterType<Chaos.FileSystem.NativeFileSystemProvider>().As<Chaos.FileSystem.IFileSystemProvider>().SingleInstance();
        builder.RegisterType<NativeTimerFactory>().As<ITimerFactory>().SingleInstance();
        builder.RegisterType<Chaos.WebServices.HttpProvider>().Keyed<Chaos.WebServices.IHttpProvider>(Chaos.WebServices.Authorization.No).SingleInstance();

        // Outside programs: the licence service (always refusing) and the renderer.
        builder.RegisterType<RefusingSessionManager>().As<IChaosSessionManager>().As<ICgAuthInfoProvider>().SingleInstance();
        builder.RegisterType<EltadorInstance>().AsSelf().As<IEltadorInstance>().SingleInstance();
        builder.RegisterType<HmdState>().As<IHmdState>().SingleInstance();
        builder.RegisterType<RendererSurface>().Keyed<Control>("RendererSurface");

        builder.RegisterType<CadRequestOpeners>().SingleInstance();

        // Video export (v-video): the export dialog, its settings and the renderer settings it pushes.
        builder.RegisterType<Eltador.Renderer.RendererSettingsSetter>().SingleInstance();
        builder.RegisterType<Eltador.Views.VideoRecording.VideoCaptureState>().SingleInstance();
        builder.RegisterType<Eltador.Views.VideoRecording.VideoExporter>();
        builder.RegisterType<Eltador.Views.VideoRecording.VideoExportViewModel>().AsSelf().AsImplementedInterfaces();
        builder.RegisterType<Eltador.Progress.ProgressInfo>().As<IProgressInfo>();
        builder.RegisterType<Eltador.Views.VideoRecording.VideoExportWindow>();
        builder.RegisterType<Eltador.Views.VideoRecording.VideoTimelinePanel>();

        // Settings, licensing, hotkeys and the general settings window (v-settings).
        builder.RegisterType<SettingsDataProvider>().AsSelf().As<ISettingsDataProvider>().SingleInstance();
        builder.Register(c => new ProjectSettings(Path.Combine(c.Resolve<IApplicationDirectories>().LocalUserData, "ProjectSettings.json")))
            .As<IProjectSettings>().SingleInstance();
        builder.RegisterType<ApplicationDirectories>().As<IApplicationDirectories>().SingleInstance();
        builder.RegisterType<Eltador.Time.DateTimeProvider>().As<Eltador.Time.IDateTimeProvider>().SingleInstance();
        builder.RegisterType<ComputerStatsInquirer>().As<IComputerStatsInquirer>().SingleInstance();
        builder.RegisterType<ApiCaptureState>().As<IApiCaptureState>().SingleInstance();
        builder.RegisterType<LicenseLogic>().As<ILicenseLogic>().SingleInstance();
        builder.RegisterType<LicenseExpirationChecker>().As<ILicenseExpirationChecker>().SingleInstance();
        builder.RegisterType<LicensingWindow>();
        builder.RegisterType<LicensingViewModel>();
        builder.RegisterType<LicenseAcceptanceWindow>();
        builder.RegisterType<LicenseAcceptanceViewModel>();
        builder.RegisterType<LicenseAcceptanceProvider>().As<ILicenseAcceptanceProvider>().SingleInstance();
        builder.RegisterType<HotKeySelector>();
        builder.RegisterType<HotKeySelectionHelper>().As<IHotKeySelectHelper>().InstancePerDependency();
        builder.RegisterType<GeneralSettingsWindow>();
        builder.RegisterType<AdditionalSettingsProvider>();
        builder.RegisterType<RenderingSettingsViewModel>();
        builder.RegisterType<NetworkSettingsViewModel>();
        builder.RegisterType<PreferencesSettingsViewModel>();
        builder.RegisterType<RevitSettingsViewModel>();
        builder.RegisterType<DeveloperSettingsViewModel>();
    }

    /// <summary>The feature flags the views filter by; none is set in this build.</summary>
    private sealed class FeatureFlags(IReadOnlyList<(string Name, bool IsEnabled)> features) : IFeatureFlagProviderBase
    {
        public IReadOnlyList<(string Name, bool IsEnabled)> Features { get; } = features;
    }
}
