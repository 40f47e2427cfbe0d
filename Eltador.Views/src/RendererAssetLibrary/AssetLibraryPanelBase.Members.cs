/*
 * Enables nullable annotations and declares the state that AssetLibraryPanelBase's code-behind
 * shares. This covers the resolved renderer, placement, input, shutdown and logging services, the
 * lifetime scope and the owner window. It also holds the tooltip, timer and two flags for clicks
 * on an invalid surface, and a pending save-prompt task. Subclasses supply their own
 * unsaved-changes question through the abstract prompt.
 */
#nullable enable

using System.Threading.Tasks;
using Autofac;
using Avalonia.Controls;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.Progress;
using Eltador.Renderer;
using Eltador.ViewModels;
using Eltador.ViewModels.RendererAssetLibrary;
using Eltador.Views.RendererInput;

namespace Eltador.Views.RendererAssetLibrary
{
    // The members of AssetLibraryPanelBase its code-behind uses and does not declare.
    public abstract partial class AssetLibraryPanelBase
    {
        /// <summary>The step placeholder rotation snaps to while Ctrl is held.</summary>
        protected const float RotationSnappingDegrees = 15f;

        private readonly EltadorScene _scene;
        private readonly MultiAssetPlacementControlsViewModel _multiPlacementViewModel;
        private readonly AssetPlacementUiCommands _assetPlacementUiCommands;
        private readonly IRendererActiveDocumentObserver _rendererActiveDocumentObserver;
        private readonly IRendererProgressOverlay _progressOverlay;
        private readonly IShutdownManager _shutdownManager;
        private readonly IAssetModificator _assetModificator;
        private readonly KeyInputHandler _keyInputHandler;
        private readonly IEltadorKeyboard _keyboard;
        private readonly ILogger _logger;
        private readonly ILifetimeScope _applicationStateLifetime;
        /// <summary>
        /// Readonly and nullable, so it can only be assigned during construction and may stay null
        /// for the panel's lifetime.
        /// </summary>
        private readonly ToolTip? _invalidSurfaceToolTip;
        private Task<bool> _savePromptCancelledTask;
        private EltadorWindow? _ownerWindow;
        /// <summary>
        /// Unlike the readonly fields above, it can be replaced or cleared while the panel lives.
        /// </summary>
        private DispatcherTimer? _invalidSurfaceToolTipTimer;
        private bool _invalidSurfaceToolTipMinTimeElapsed;
        private bool _mouseMovedAfterInvalidSurfaceClick;

        /// <summary>Asks the panel's own save-or-discard question; Cancel keeps the changes and the mode.</summary>
        protected abstract Task<DialogResult> PromptForUnsavedChangesInternalAsync(bool cancellable);
    }
}
