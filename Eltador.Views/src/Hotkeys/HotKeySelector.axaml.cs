/*
 * Records hotkeys from key events rather than typed text: tunnel handlers pass each key down to
 * the helper and mark it handled, the helper's state changes redraw the stroke in progress, and
 * focus loss or a new HotKey value redraw the stored one.
 */
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace Eltador.Views.Hotkeys {
    /// <summary>
    /// Shows a hotkey and records a new one: while the box has the focus, the keys pressed build the
    /// stroke (through <see cref="IHotKeySelectHelper"/>), and releasing them with a full stroke
    /// stores it in <see cref="HotKey"/>. The clear button removes the hotkey.
    /// </summary>
    public partial class HotKeySelector : UserControl {
        public static readonly StyledProperty<HotKey?> HotKeyProperty =
            AvaloniaProperty.Register<HotKeySelector, HotKey?>(nameof(HotKey));

        private readonly IHotKeySelectHelper _selectHelper;

        public HotKeySelector() {
            _selectHelper = AvaloniaContext.Current.Resolve<IHotKeySelectHelper>();
            // Each helper state change redraws the partial stroke, warning once it is full and
            // dangerous.
            _selectHelper.StateChanged += (_, _) => ShowStroke(_selectHelper.GetActiveHotKey());
            InitializeComponent();
            // Tunnel routing lets these handlers see keys before the text box's own handlers do.
            KeyText.AddHandler(KeyDownEvent, KeyText_KeyDown, RoutingStrategies.Tunnel);
            KeyText.AddHandler(KeyUpEvent, KeyText_KeyUp, RoutingStrategies.Tunnel);
            // Each new focus starts recording from an empty stroke.
            KeyText.GotFocus += (_, _) => _selectHelper.Reset();
            // Leaving the box drops an unfinished stroke from view and shows the stored hotkey
            // again.
            KeyText.LostFocus += (_, _) => ShowHotKey();
        }

        public HotKey? HotKey {
            get => GetValue(HotKeyProperty);
            set => SetValue(HotKeyProperty, value);
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change) {
            base.OnPropertyChanged(change);
            if (change.Property == HotKeyProperty) {
                ShowHotKey();
            }
        }

        private void KeyText_KeyDown(object? sender, KeyEventArgs e) {
            _selectHelper.UpdateHotKey(e);
            e.Handled = true;
        }

        private void KeyText_KeyUp(object? sender, KeyEventArgs e) {
            e.Handled = true;
            // Nothing is stored without a full stroke or without a HotKey object to write into.
            if (!_selectHelper.HasFullHotKey || HotKey == null) {
                return;
            }
            // The HotKey is changed in place, so HotKeyProperty does not change and the text is
            // redrawn below.
            HotKey.KeyStroke = _selectHelper.GetActiveHotKey();
            _selectHelper.Reset();
            ShowHotKey();
        }

        private void ClearButton_Click(object? sender, RoutedEventArgs e) {
            if (HotKey != null) {
                HotKey.KeyStroke = null;
            }
            ShowHotKey();
        }

        private void ShowStroke(KeyStroke keyStroke) {
            KeyText.Text = HotKeyFormatter.FormatLocalizedKey(keyStroke);
            KeyText.Classes.Set("Warning", _selectHelper.HasFullHotKey && _selectHelper.IsDangerousHotKey);
        }

        private void ShowHotKey() {
            // Guards against calls made before InitializeComponent has assigned KeyText.
            if (KeyText == null) {
                return;
            }
            KeyText.Text = HotKey == null ? string.Empty : HotKeyFormatter.FormatLocalizedKey(HotKey);
            KeyText.Classes.Set("Warning", false);
        }
    }
}
