/*
 * Keeps a toolbar tab strip's selection in step with the scene's active asset tool, and fills the
 * disabled tooltips for rotation and scaling with the host brand name. The constructor resolves
 * the scene and CAD environment, builds the controls, subscribes to ActiveTool changes, then syncs
 * once. Notifications may come from any thread, so each update runs on the UI thread.
 */
using System.ComponentModel;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Threading;
using Autofac;
using Eltador.Cad;
using Eltador.ViewModels;
using EltadorSceneAssets = Eltador.ViewModels.AssetsSceneModel;

namespace Eltador.Views.RendererAssetLibrary.Cosmos
{
    public partial class RendererCosmosAssetToolbarPanel : UserControl
    {
        public RendererCosmosAssetToolbarPanel()
        {
            AvaloniaContext.Current.Resolve(out _scene);
            AvaloniaContext.Current.Resolve(out _cadEnvironment);

            InitializeComponent();

            var applicationState = AvaloniaContext.Current.Resolve<IApplicationState>();
            _applicationStateLifetime = applicationState.CurrentModeSubscriptionLifetime;
            // The handler listens only to ActiveTool and is tied to the current mode's
            // subscription lifetime.
            PropertyChangedWeakEventManager.AddHandler(
                _scene.Assets,
                OnActiveToolChanged,
                _applicationStateLifetime,
                nameof(EltadorSceneAssets.ActiveTool));
            RotationItem.DisabledTooltip = string.Format(Localization.Assets.Placement_Rotate_Unsupported_HelpText, _cadEnvironment.HostBrandName);
            ScalingItem.DisabledTooltip = string.Format(Localization.Assets.Placement_Scale_Unsupported_HelpText, _cadEnvironment.HostBrandName);
            // Initial sync, so a tool already active before any change notification is shown
            // selected.
            UpdateSelectedItem();
        }

        private void OnActiveToolChanged(object? sender, PropertyChangedEventArgs eventArgs)
        {
            UpdateSelectedItem();
        }

        private void UpdateSelectedItem()
        {
            // Off the UI thread, the update re-queues itself there and returns, because the tab
            // strip may only be touched on that thread.
            if (!Dispatcher.UIThread.CheckAccess())
            {
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    UpdateSelectedItem();
                });
                return;
            }

            // Tabs are matched by Tag against ActiveTool; if none matches, such as a null tool,
            // the selection is cleared.
            InteractionTabStrip.SelectedItem = InteractionTabStrip
                .Items
                .OfType<TabStripItem>()
                .FirstOrDefault(tabStripItem => Equals(_scene.Assets.ActiveTool, tabStripItem.Tag));
        }
    }
}
