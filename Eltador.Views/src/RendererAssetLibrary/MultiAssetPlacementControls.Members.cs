/*
 * Declares the state that MultiAssetPlacementControls' code-behind keeps: the key handler,
 * lifetime scope, owner window, eraser toggle, the selection method to go back to, a pending
 * confirmation task and the view model.
 */
using System.Threading.Tasks;
using Autofac;
using Eltador.AvaloniaTheme;
using Eltador.RendererApi;
using Eltador.ViewModels.RendererAssetLibrary;
using Eltador.Views.RendererInput;

namespace Eltador.Views.RendererAssetLibrary
{
    // The members of MultiAssetPlacementControls its code-behind uses and does not declare.
    public partial class MultiAssetPlacementControls
    {
        private readonly KeyInputHandler _keyInputHandler;
        private readonly ILifetimeScope _applicationStateLifetime;
        private EltadorWindow? _ownerWindow;
        private bool _isEraserToggled;
        /// <summary>
        /// Starts at Brush, so Brush is the remembered method before the eraser is first toggled.
        /// </summary>
        private MultiAssetPlacementAreaSelectionMethod _areaSelectionMethodBeforeEraser = MultiAssetPlacementAreaSelectionMethod.Brush;
        private Task? _confirmationTask;

        public MultiAssetPlacementControlsViewModel ViewModel { get; }
    }
}
