/*
 * Hosts the Cosmos browser in a window that a user close hides rather than destroys, and
 * coordinates it with asset placement in the CAD host. The placement start, end and error handlers
 * post their work to the UI thread. While a placement runs, they hide this window behind a small
 * topmost progress window, and they restore it afterwards. _ongoingPlacementWindow is the shared
 * state between these handlers. It is set when the progress window is shown and cleared by that
 * window's Closed handler or by CloseOngoingPlacementWindow. Editor, capture and client
 * availability changes toggle a modal overlay, enabling, resizing and the browser content.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Chaos.Cosmos.Client;
using Eltador.AvaloniaTheme;
using Eltador.Cad;
using Eltador.Cad.Documents;
using Eltador.Gui.WindowManagement;
using Eltador.Localization;
using Eltador.Views.CustomAssetEditor;
using Eltador.Views.Licensing;
using Eltador.ViewModels;
using Eltador.ViewModels.Assets;
using Eltador.ViewModels.Assets.Cosmos;
using Eltador.ViewModels.Assets.Placement;
using Eltador.ViewModels.Renderer;
using Eltador.ViewModels.RendererAssetLibrary;
using Eltador.Views.Cosmos;
using Eltador.Views.WebView;

namespace Eltador.Views.Assets.Cosmos
{
    [LicenseRequired]
    public partial class CosmosAssetLibraryWindow : EltadorStoredStateWindow
    {
        private readonly IAssetPlacementController _assetPlacementController;
        private readonly CustomAssetEditorController _customAssetEditorController;
        private readonly ICadEnvironment _cadEnvironment;
        private readonly ICadDocuments _cadDocuments;
        private readonly IApiCaptureState _apiCaptureState;
        private readonly ILogger _logger;
        private readonly ShellExecutor _shellExecutor;
        private readonly CosmosBrowserViewModel _browserViewModel;
        /// <summary>
        /// Non-null only while a placement progress window is open, which lets
        /// ActivateForCadCommand bring that window forward instead of this one.
        /// </summary>
        private OngoingPlacementWindow? _ongoingPlacementWindow;

        protected override void OnOpened(EventArgs eventArgs)
        {
            base.OnOpened(eventArgs);

            // Content is attached only on the first open or after OnClosed cleared it, so showing
            // a hidden window again does not start listening a second time.
            if (CosmosAssetsLibrarySection.Content == null)
            {
                CosmosAssetsLibrarySection.Content = _browser;
                _browserViewModel.StartListening();
            }

            _windowLicense.EnsureLicense();
        }

        protected override void OnClosing(WindowClosingEventArgs eventArgs)
        {
            base.OnClosing(eventArgs);

            // A user-initiated close becomes a hide, so the browser and its listener stay alive,
            // and only a programmatic close reaches OnClosed. The license is released in both
            // cases.
            if (!eventArgs.IsProgrammatic)
            {
                eventArgs.Cancel = true;
                HideAndDeactivate();
            }

            _windowLicense.ReleaseLicense();
        }

        protected override void OnClosed(EventArgs eventArgs)
        {
            // Detaching the content and stopping the listener undo what OnOpened set up, so
            // OnOpened reattaches and restarts them if the window is opened again.
            CosmosAssetsLibrarySection.Content = null;
            _browserViewModel.StopListening();
            base.OnClosed(eventArgs);
        }

        public void ActivateForCadCommand()
        {
            // During a placement this window stays hidden until the placement ends or fails.
            if (_ongoingPlacementWindow != null)
            {
                _ongoingPlacementWindow.ShowAndActivate();
                return;
            }

            if (!IsVisible)
            {
                ShowAndActivate();
            }
        }

        private void OnAssetPlacementStarted(object? sender, AssetPlacementEventArgs eventArgs)
        {
            // Placement events may be raised off the UI thread, so all window work is posted to
            // the dispatcher.
            Dispatcher.UIThread.Post(() =>
            {
                if (ShouldShowOngoingPlacementWindow(eventArgs.PlacementMode))
                {
                    ShowOngoingPlacementWindow(eventArgs.Definition);
                }
                
                HideAndDeactivate();
            });
        }

        private void OnAssetPlacementEnded(object? sender, AssetPlacementCompletionEventArgs eventArgs)
        {
            Dispatcher.UIThread.Post(() =>
            {
                CloseOngoingPlacementWindow();
                ShowAndActivate();
            });
        }

        private void OnAssetPlacementError(object? sender, AssetPlacementErrorEventArgs eventArgs)
        {
            // The exception is logged on the raising thread. The library window reappears only
            // after the user dismisses the error dialog.
            _logger.LogException(eventArgs.Exception);

            Dispatcher.UIThread.InvokeAsync(async () =>
            {
                CloseOngoingPlacementWindow();
                await ShowAssetPlacementErrorAsync();
                ShowAndActivate();
            });
        }

        private void OnCustomAssetEditorStateChanged(object? sender, PropertyChangedEventArgs eventArgs)
        {
            Dispatcher.UIThread.Post(UpdateCustomAssetEditorState);
        }

        private void OnApiCaptureStateChanged(object? sender, PropertyChangedEventArgs eventArgs)
        {
            Dispatcher.UIThread.Post(OnApiCaptureAvailabilityChanged);
        }

        private void OnClientAvailabilityChanged(object? sender, CosmosAvailabilityChangedEventArgs e)
        {
            Dispatcher.UIThread.Post(() =>
            {
                // Availability can change while the window is open, so the content is swapped here
                // directly rather than on the next OnOpened.
                if (e.IsAvailable)
                {
                    CosmosAssetsLibrarySection.Content = _browser;
                }
                else
                {
                    CosmosAssetsLibrarySection.Content = null;
                }
            });
        }

        private void OnOpenExternalLink(object? sender, OpenExternalLinkEventArgs e)
        {
            _shellExecutor.Execute(e.Link.AbsoluteUri);
        }

        private void UpdateCustomAssetEditorState()
        {
            // While the editor is loading, a modal message covers the window and resizing is
            // disabled. Any other state removes the overlay and allows resizing again.
            if (_customAssetEditorController.State == CustomAssetEditorState.Loading)
            {
                var modalOperation = new CustomAssetEditorModalMessage(_customAssetEditorController);
                ModalOperationPresenter.ModalOperation = new ModalOperation(string.Empty, modalOperation);
                CanResize = false;
            }
            else
            {
                ModalOperationPresenter.ModalOperation = null;
                CanResize = true;
            }
        }

        private void OnApiCaptureAvailabilityChanged()
        {
            IsEnabled = _apiCaptureState.IsAvailable;
        }

        private bool ShouldShowOngoingPlacementWindow(AssetPlacementMode placementMode)
        {
            // A null mode also yields true, so only the "LinkFamily" mode skips the progress
            // window.
            return placementMode?.PlacementName != "LinkFamily";
        }

        private Task ShowAssetPlacementErrorAsync()
        {
            return MessageBox.ShowAsync(
                this,
                Eltador.Localization.Assets.Library_Title,
                Eltador.Localization.Assets.Library_Import_Error_Body,
                builder =>
                {
                    builder.WithOkButton();
                },
                MessageBox.ErrorIcon);
        }

        private void ShowOngoingPlacementWindow(AssetDefinition assetDefinition)
        {
            // Falls back to a generic name when no CAD document is active.
            var currentCadDocumentName = _cadDocuments.ActiveDocument?.Name ?? Miscellaneous.Generic_UnknownItem_Name;

            _ongoingPlacementWindow = new OngoingPlacementWindow(
                assetDefinition,
                currentCadDocumentName,
                _cadEnvironment.HostCad)
            {
                WindowStartupLocation = WindowStartupLocation.Manual,
                Topmost = true
            };

            // Subscribing before Show lets Opened position the window. Both handlers are removed
            // again in OngoingPlacementWindow_Closed.
            _ongoingPlacementWindow.Opened += OngoingPlacementWindow_Opened;
            _ongoingPlacementWindow.Closed += OngoingPlacementWindow_Closed;

            _ongoingPlacementWindow.Show();
        }

        private void OngoingPlacementWindow_Opened(object? sender, EventArgs eventArgs)
        {
            // Centres the window horizontally on its screen, 20 pixels below the top edge. For
            // example, on a screen at X 0 that is 1920 wide, a 400-wide window lands at X 760 and
            // Y 20. If no screen is found, the default position is kept.
            var screen = Screens.ScreenFromWindow(_ongoingPlacementWindow!);
            if (screen == null)
            {
                return;
            }

            var bounds = screen.Bounds;
            _ongoingPlacementWindow!.Position = new PixelPoint(
                bounds.X + (bounds.Width - (int)_ongoingPlacementWindow.Width) / 2,
                bounds.Y + 20);
        }

        private void OngoingPlacementWindow_Closed(object? sender, EventArgs eventArgs)
        {
            // Unsubscribing and clearing the field here also covers closes that did not come from
            // CloseOngoingPlacementWindow.
            _ongoingPlacementWindow!.Opened -= OngoingPlacementWindow_Opened;
            _ongoingPlacementWindow.Closed -= OngoingPlacementWindow_Closed;
            _ongoingPlacementWindow = null;
        }

        private void CloseOngoingPlacementWindow()
        {
            _ongoingPlacementWindow?.Close();
            // Clearing the field makes ActivateForCadCommand fall back to showing this window.
            _ongoingPlacementWindow = null;
        }
    }
}
