/*
 * Help panel control that takes its view model and services from the current application context
 * and uses the view model as its data context. It shows the controller help section only while the
 * input device is a controller and the camera is not orthographic, and recomputes this whenever
 * either value changes. An attached string property fills bulleted lists, one item per line. Its
 * handlers close the panel through the view model, open the feedback window and reset the scroll
 * position when the help tab changes. Unloading the panel disposes its view model.
 */
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.Views.RendererInput;
using Eltador.ViewModels.Renderer;
using Eltador.ViewModels.Renderer.Help;
using System;

namespace Eltador.Views.Help
{
    public partial class HelpPanel : UserControl
    {
        /// <summary>
        /// Text set here becomes the items of the bulleted list, one item for each non-empty line.
        /// </summary>
        public static readonly AttachedProperty<string> ListItemsProperty = AvaloniaProperty.RegisterAttached<BulletedList, string>("ListItems", typeof(HelpPanel));

        /// <summary>
        /// Splitting on both characters handles CRLF, LF and CR line breaks.
        /// </summary>
        private static readonly char[] NewLineChars = new[] { '\r', '\n' };

        private readonly SingleInstanceWindowManager<FeedbackWindow> _feedbackWindow;
        private readonly HelpPanelViewModel _viewModel;
        private readonly InputDeviceHandler _inputDeviceHandler;
        private readonly IEltadorCameraProjectionState _cameraProjectionState;

        public static string GetListItems(BulletedList obj)
        {
            return obj.GetValue(ListItemsProperty);
        }

        public static void SetListItems(BulletedList obj, string value)
        {
            obj.SetValue(ListItemsProperty, value);
        }

        public string DocsLightManagementBrowser => ExternalLinks.DocsLightManagementBrowser(_viewModel.HostCad);
        public string DocsCategoryEltadorHelp => ExternalLinks.DocsCategoryEltadorHelp(_viewModel.HostCad);
        public string DocsUnderstandingOutputs => ExternalLinks.DocsUnderstandingOutputs(_viewModel.HostCad);

        /// <summary>
        /// Command designed to close the help panel.
        /// </summary>
        public static readonly RoutedCommand CloseHelpPanelCommand = new RoutedCommand("CloseHelpPanel");

        static HelpPanel()
        {
            ListItemsProperty.Changed.AddClassHandler<BulletedList>((s, e) =>
            {
                RoutedCommand.InvalidateRequerySuggested(null);
                // RemoveEmptyEntries drops the empty piece between '\r' and '\n' and any blank
                // lines, so "A\r\nB\n\nC" gives ["A","B","C"]; a null value gives an empty list.
                var listItems = ((string)e.NewValue ?? "").Split(NewLineChars, StringSplitOptions.RemoveEmptyEntries);
                s.ItemsSource = listItems;
            });
        }

        public HelpPanel()
        {
            // All four fields are resolved before the data context and change handlers use them.
            AvaloniaContext.Current.Resolve(out _feedbackWindow);
            AvaloniaContext.Current.Resolve(out _viewModel);
            AvaloniaContext.Current.Resolve(out _inputDeviceHandler);
            AvaloniaContext.Current.Resolve(out _cameraProjectionState);
            DataContext = _viewModel;

            // Only changes to the named property on each source reach the handler.
            PropertyChangedWeakEventManager.AddHandler(_inputDeviceHandler, OnControllerVisibilityPropertyChanged, this, nameof(InputDeviceHandler.InputDevice));
            PropertyChangedWeakEventManager.AddHandler(_cameraProjectionState, OnControllerVisibilityPropertyChanged, this, nameof(IEltadorCameraProjectionState.IsInOrthographicMode));

            // Must run before UpdateControllerVisibility, which reads the ControllerControls
            // element created here.
            InitializeComponent();

            UpdateControllerVisibility();
            this.InstallHyperlinkButtonUriNavigation();
        }

        private void OnControllerVisibilityPropertyChanged(object? sender, EventArgs e)
        {
            // Queues the update so it runs on the UI thread, whatever thread raised the change.
            Dispatcher.UIThread.Post(UpdateControllerVisibility);
        }

        private void UpdateControllerVisibility()
        {
            ControllerControls.IsVisible = _inputDeviceHandler.InputDevice == RendererApi.EltadorInputDevice.Controller && !_cameraProjectionState.IsInOrthographicMode;
        }

        protected override void OnUnloaded(RoutedEventArgs e)
        {
            base.OnUnloaded(e);
            _viewModel.Dispose();
        }

        private void GetInTouch_Clicked(object sender, RoutedEventArgs e)
        {
            _feedbackWindow.ShowAsync();
        }

        private void HelpPanelClose_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _viewModel.CloseHelpPanel();
        }

        private void GuiModeHelpTabs_SelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            // Skips the reset if the scroll viewer has not been assigned yet.
            if (GuiModeHelp_Scrollbar != null)
            {
                // Scrolls the newly selected tab back to its top.
                GuiModeHelp_Scrollbar.Offset = new Vector(0, 0);
            }
        }
    }
}
