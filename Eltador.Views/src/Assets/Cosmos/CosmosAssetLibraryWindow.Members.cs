/*
 * Builds the asset library window. It fills its services from the current Avalonia context and
 * gives the named asset-library browser an address built from the browser view model's client
 * context. It then subscribes to browser links, client availability, asset placement, custom asset
 * editor and capture-state events. Every handler the constructor adds is removed again in the
 * Closed handler, so the shared controllers and services do not keep calling a closed window.
 */
using Autofac;
using Chaos.Cosmos.Client;
using Eltador.Cad;
using Eltador.Cad.Documents;
using Eltador.ViewModels.Assets.Cosmos;
using Eltador.ViewModels.Assets.Placement;
using Eltador.ViewModels.Renderer;
using Eltador.Views.Cosmos;
using Eltador.Views.CustomAssetEditor;
using Eltador.Views.Licensing;
using CosmosClientType = Eltador.ViewModels.Cosmos.CosmosClientType;

namespace Eltador.Views.Assets.Cosmos
{
    // The constructor and members of CosmosAssetLibraryWindow its code-behind uses and does not declare.
    public partial class CosmosAssetLibraryWindow
    {
        private readonly CosmosBrowser _browser;
        private readonly AutoWindowLicense _windowLicense;

        /// <summary>
        /// Resolves its services from its own window scope (the licence of this window among them), opens
        /// the catalogue's asset library page and follows placements, the custom asset editor and the
        /// renderer's capture state.
        /// </summary>
        public CosmosAssetLibraryWindow()
        {
            // Each Resolve(out ...) fills a readonly field from the window's scope. All of them
            // are set before InitializeComponent and the subscriptions below use them.
            AvaloniaContext.Current.Resolve(out _assetPlacementController);
            AvaloniaContext.Current.Resolve(out _customAssetEditorController);
            AvaloniaContext.Current.Resolve(out _cadEnvironment);
            AvaloniaContext.Current.Resolve(out _cadDocuments);
            AvaloniaContext.Current.Resolve(out _apiCaptureState);
            AvaloniaContext.Current.Resolve(out _logger);
            AvaloniaContext.Current.Resolve(out _shellExecutor);
            AvaloniaContext.Current.Resolve(out _browserViewModel);
            AvaloniaContext.Current.Resolve(out _windowLicense);
            // The browser is resolved by the AssetLibrary client type's name, so the window gets
            // that client's browser rather than another registered one.
            _browser = AvaloniaContext.Current.ResolveNamed<CosmosBrowser>(nameof(CosmosClientType.AssetLibrary));
            // The address is set before InitializeComponent builds the window's content.
            _browser.ClientUri = new CosmosClientUriBuilder(CosmosClientType.AssetLibrary)
                .WithContext(_browserViewModel.ClientContext)
                .Build();

            InitializeComponent();

            _browser.OpenExternalLink += OnOpenExternalLink;
            _browserViewModel.ClientAvailabilityChanged += OnClientAvailabilityChanged;
            _assetPlacementController.AssetPlacementStarted += OnAssetPlacementStarted;
            _assetPlacementController.AssetPlacementEnded += OnAssetPlacementEnded;
            _assetPlacementController.AssetPlacementError += OnAssetPlacementError;
            _customAssetEditorController.PropertyChanged += OnCustomAssetEditorStateChanged;
            _apiCaptureState.PropertyChanged += OnApiCaptureStateChanged;
            Closed += (_, _) =>
            {
                _browser.OpenExternalLink -= OnOpenExternalLink;
                _browserViewModel.ClientAvailabilityChanged -= OnClientAvailabilityChanged;
                _assetPlacementController.AssetPlacementStarted -= OnAssetPlacementStarted;
                _assetPlacementController.AssetPlacementEnded -= OnAssetPlacementEnded;
                _assetPlacementController.AssetPlacementError -= OnAssetPlacementError;
                _customAssetEditorController.PropertyChanged -= OnCustomAssetEditorStateChanged;
                _apiCaptureState.PropertyChanged -= OnApiCaptureStateChanged;
            };
            // Applies the capture availability once at construction, because the PropertyChanged
            // subscription only reports later changes.
            OnApiCaptureAvailabilityChanged();
        }
    }
}
