/*
 * Fills an IServiceCollection with the services the add-in needs, so the container built from it
 * can construct the CAD, document, view, material, remote connection and rendering sync objects on
 * demand. RegisterTypes only adds registrations. The factories in this folder later pull concrete
 * types back out of the built container, some with per-call constructor overrides. Strategies,
 * tools, serializers and editors are added with AddTransient, so each resolution builds a fresh
 * object. The document implementation is chosen once, from the operating system the add-in runs
 * on.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Eltador.Bootstrapping;
using Eltador.Cad;
using Eltador.Cad.Documents;
using Eltador.Cad.EmbeddedData;
using Eltador.Cad.Materials;
using Eltador.Cad.Remote;
using Eltador.Cad.RenderingSync;
using Eltador.Cad.Views;
using Eltador.Materials.Textures;
using Eltador.Remote;
using Eltador.Sketchup.Plugin.Assets;
using Eltador.Sketchup.Plugin.CustomObjects;
using Eltador.Sketchup.Plugin.CustomObjects.Tools;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.Plugin.EmbeddedData;
using Eltador.Sketchup.Plugin.Materials;
using Eltador.Sketchup.Plugin.Materials.Textures;
using Eltador.Sketchup.Plugin.RenderingSync;
using Eltador.Sketchup.Plugin.RenderingSync.Geometry;
using Eltador.Sketchup.Plugin.RenderingSync.Lights;
using Eltador.Sketchup.Plugin.RenderingSync.Observers;
using Eltador.Sketchup.Plugin.UserInterface;
using Eltador.Sketchup.Plugin.Views;
using Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;
using Eltador.Sketchup.SketchupApi.RubyImpl.UI;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Sketchup.SketchupApi.UI;
using Eltador.Threading;
using Eltador.WorldExport;
using Eltador.Execution;
using Eltador.IO;
using Eltador.FileSystem;
using Eltador.Settings;
using Eltador.FeatureFlags;

namespace Eltador.Sketchup.Plugin.DependencyInjection;

public class Bootstrapper
{
  /// <summary>
  /// Call this before the service provider is built, because
  /// Microsoft.Extensions.DependencyInjection does not see registrations added to the collection
  /// after that point.
  /// </summary>
  public void RegisterTypes(IServiceCollection container)
  {
    // SketchupApi
    container.RegisterInterfaceAndTypeSingleton<IFeatureFlagProvider, FeatureFlagProvider>();
    container.RegisterInterfaceAndTypeSingleton<IUiFactory, UiFactory>();
    container.RegisterInterfaceAndTypeSingleton<ISketchupFactory, SketchupFactory>();
    // The class name is fully qualified because a bare Sketchup inside this namespace would bind
    // to the enclosing Eltador.Sketchup namespace before any imported type.
    container.RegisterInterfaceAndTypeSingleton<ISketchup, SketchupApi.RubyImpl.Sketchup.Sketchup>();

    // SketchupCad
    container.RegisterInterfaceAndTypeSingleton<ICad, SketchupCad>();
    container.RegisterInterfaceAndTypeSingleton<ICadConfiguration, SketchupConfiguration>();
    container.RegisterInterfaceAndTypeSingleton<ICadLicense, SketchupLicense>();
    container.RegisterInterfaceAndTypeSingleton<ICadEnvironment, SketchupEnvironment>();
    container.RegisterInterfaceAndTypeSingleton<Cad.Assets.ICadAssets, SketchupAssets>();
    container.RegisterInterfaceAndTypeSingleton<Cad.Sounds.ICadSound, SketchupSound>();
    container.RegisterInterfaceAndTypeSingleton<ICadUploadManagement, SketchupUploadManagement>();
    container.RegisterInterfaceAndTypeSingleton<ICadSettings, SketchupSettings>();
    container.RegisterInterfaceAndTypeSingleton<ICadFeedbackDialog, SketchupFeedbackDialog>();
    container.RegisterInterfaceAndTypeSingleton<ICadAboutDialog, SketchupAboutDialog>();

    // SketchupRenderingSync
    container.RegisterInterfaceAndTypeSingleton<ICadRenderingSync, SketchupRenderingSync>();

    // Only macOS gets the Mac document class, and the Windows class serves every other system. In
    // both branches the same class backs the generic ICadDocuments and the host-specific
    // ISketchupDocuments.
    if (OperatingSystem.IsMacOS())
    {
      container.RegisterInterfaceAndTypeSingleton<ICadDocuments, MacSketchupDocuments>();
      container.RegisterInterfaceAndTypeSingleton<ISketchupDocuments, MacSketchupDocuments>();
    }
    else
    {
      container.RegisterInterfaceAndTypeSingleton<ICadDocuments, WindowsSketchupDocuments>();
      container.RegisterInterfaceAndTypeSingleton<ISketchupDocuments, WindowsSketchupDocuments>();
    }

    container.RegisterInterfaceAndTypeSingleton<IWorldGraphDebugger, WorldGraphDebugger>();

    // SketchupEmbeddedData
    container.RegisterInterfaceAndTypeSingleton<ICadEmbeddedData, SketchupEmbeddedData>();

    // SketchupViews
    container.RegisterInterfaceAndTypeSingleton<ICadViews, SketchupViews>();
    // SketchupViews answers both the generic view interface and the host-specific one.
    container.RegisterInterfaceAndTypeSingleton<ISketchupViews, SketchupViews>();
    container.RegisterInterfaceAndTypeSingleton<ICadStoredRenderings, SketchupStoredRenderings>();

    // SketchupMaterials
    container.RegisterInterfaceAndTypeSingleton<ICadMaterials, SketchupMaterials>();

    // SketchupSiteLocations
    container.RegisterInterfaceAndTypeSingleton<Cad.SiteLocations.ICadSiteLocations, SketchupSiteLocations>();

    // Sketchup Custom Objects
    container.RegisterInterfaceAndTypeSingleton<ISketchupCustomObjects, SketchupCustomObjects>();

    // Sketchup Remote Cad
    container.RegisterInterfaceAndTypeSingleton<ICadConsumer, RemoteCadConsumer>();
    // Registered only by its concrete type and as transient, so consumers ask for RemoteCadServer
    // itself and get a new object on each resolution.
    container.AddTransient<RemoteCadServer>();

    container.RegisterType<IProcessProvider, ProcessProvider>();
    container.RegisterType<IProcessStartInfoProvider, EltadorProcessStartInfoProvider>();

    container.RegisterOperatingSystemDispatcher();
    container.RegisterInterfaceAndTypeSingleton<ICadDispatcher, SketchupCadDispatcher>();

    container.RegisterType<ICadConnectionRestartDispatcher, CadConnectionRestartDispatcher>();

    container.RegisterInterfaceAndTypeSingleton<ISynchronizedEventQueue, SynchronizedEventQueue>();

    container.RegisterInterfaceAndTypeSingleton<IModifiableWorldTree, ModifiableWorldTree>();
    container.RegisterInterfaceAndTypeSingleton<IModifiableMaterialsCollection, ModifiableMaterialsCollection>();

    container.RegisterType<ISketchupViewParser, SketchupViewParser>();
    container.RegisterType<ISketchupSunParser, SketchupSunParser>();

    container.RegisterType<ISketchupMaterialParser, SketchupMaterialParser>();
    container.RegisterType<ISketchupNativeMaterialParser, SketchupNativeMaterialParser>();
    container.RegisterType<ISketchupSerializedMaterialParser, SketchupSerializedMaterialParser>();
    container.RegisterInterfaceAndTypeSingleton<ISketchupPreferencesReader, SketchupPreferencesReader>();

    container.RegisterType<ISketchupMaterialUpdater, SketchupMaterialUpdater>();
    container.RegisterType<IAlphaMaskDetector, AlphaMaskDetector>();
    container.RegisterSingleton<SketchupTextureCache>();

    container.RegisterInterfaceAndTypeSingleton<IEditTransformCache, EditTransformCache>();
    container.RegisterType<ISketchupExportIdGenerator, SketchupExportIdGenerator>();

    container.RegisterType<IEltadorAssetManager, EltadorAssetManager>();
    container.RegisterSingleton<CurrentRenderingStateProvider>();

    // The SketchupCustomObjects type registered above for ISketchupCustomObjects also serves this
    // tool connector interface.
    container.RegisterInterfaceAndTypeSingleton<ISketchupCustomObjectToolConnector, SketchupCustomObjects>();
    container.RegisterType<ISketchupNativeModelLoader, SketchupNativeModelLoader>();
    
    // CustomObjectStrategyFactory resolves the light and sound strategies registered at the end of
    // this method, so removing those registrations breaks strategy creation.
    container.RegisterType<ICustomObjectStrategyFactory, CustomObjectStrategyFactory>();

    container.RegisterInterfaceAndTypeSingleton<IExternalDocumentFileWatchers, ExternalDocumentFileWatchers>();
    container.RegisterInterfaceAndTypeSingleton<IExternalDocumentFileWatcherFactory, ExternalDocumentFileWatcherFactory>();
    // ExternalDocumentFileWatcherFactory resolves a watcher and calls Initialize with one
    // component definition, so a watcher must not be shared between definitions.
    container.RegisterType<IExternalDocumentFileWatcher, ExternalDocumentFileWatcher>();

    container.RegisterSingleton<SketchupUiDefinition>();
    
    container.RegisterType<ISketchupRenderingSessionFactory, SketchupRenderingSessionFactory>();

    container.RegisterType<ISpecialPaths, SpecialPaths>();

    container.RegisterType<ISketchupFileSystemProvider, SketchupFileSystemProvider>();
    // The same class is also exposed through the general IFileSystemProvider interface with
    // AddTransient, which gives a new SketchupFileSystemProvider on each resolution of that
    // interface.
    container.AddTransient<IFileSystemProvider, SketchupFileSystemProvider>();
    container.RegisterType<ICompanyDirectoryProvider, CompanyDirectoryProvider>();
    container.RegisterType<ILanguageSettingProvider, LanguageSettingProvider>();

    container.RegisterSingleton<RenderInstancesObserver>();
    container.RegisterType<ISketchupTextureExtractor, SketchupTextureExtractor>();
    container.RegisterType<ISerializedMaterialSerializer, SerializedMaterialSerializer>();

    container.RegisterType<ISerializedMaterialAttributeSerializer, SerializedMaterialAttributeSerializer>();
    container.RegisterType<ISerializedMaterialTextureSerializer, SerializedMaterialTextureSerializer>();

    container.RegisterType<ISerializedExternalDocumentAttributesSerializer, SerializedExternalDocumentAttributesSerializer>();

    container.RegisterType<ICustomObjectSerializer, CustomObjectSerializer>();

    // The serializers, creators and editors below are registered by concrete type with
    // AddTransient, so each consumer receives its own instance.
    container.AddTransient<SerializedLightAttributesSerializer>();
    container.AddTransient<SerializedSoundAttributesSerializer>();
    container.AddTransient<AssetPlacementStrategy>();
    container.AddTransient<AssetAttributeSerializer>();
    container.AddTransient<SketchupViewFactory>();
    container.AddTransient<NativeViewEditor>();
    container.RegisterType<ISketchupMaterialFactory, SketchupMaterialFactory>();
    container.AddTransient<SerializedMaterialCreator>();

    // The two tools also get transient registrations further down, so each resolution yields a new
    // tool.
    container.RegisterFunc<PlaceCustomObjectTool>();
    container.RegisterFunc<EditCustomObjectTool>();
    
    container.AddTransient<SketchupGeometryParser>();
    container.AddTransient<SketchupViewParser>();
    container.AddTransient<SketchupTransactionExecutor>();
    container.AddTransient<AssetModificator>();

    container.AddTransient<PlaceCustomObjectTool>();
    container.AddTransient<EditCustomObjectTool>();
    // These must stay transient. CustomObjectStrategyFactory sets Data on every instance it
    // resolves, so a shared instance would have its Data replaced by the next custom object.
    container.AddTransient<SpotLightStrategy>();
    container.AddTransient<IesLightStrategy>();
    container.AddTransient<LinearLightStrategy>();
    container.AddTransient<RectangularLightStrategy>();
    container.AddTransient<DiskLightStrategy>();
    container.AddTransient<PointLightStrategy>();
    container.AddTransient<SoundStrategy>();

    container.AddTransient<ParametricOptionsSerializer>();
  }
}
