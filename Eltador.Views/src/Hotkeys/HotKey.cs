using System;
using System.ComponentModel;
using Avalonia.Input;
using Eltador.EltadorSettings;

namespace Eltador.Views.Hotkeys {
    /// <summary>
    /// Keeps one key stroke in step with two int settings, one for modifiers and one for the key. A
    /// stored key of 0 means no hotkey.
    /// </summary>
    public sealed class HotKey : ICurrentSingleSetting, INotifyPropertyChanged {
        private readonly ICurrentSingleSetting<int> _modifierKeys;
        private readonly ICurrentSingleSetting<int> _pureKey;
        private bool _isChanging;
        private KeyStroke _keyStroke;

        /// <summary>
        /// Gets or sets the currently active key stroke.
        /// Setting it to <c>null</c> or <see cref="PhysicalKey.None"/> as key will deactivate and remove the currently set HotKey.
        /// </summary>
        public KeyStroke KeyStroke {
            get => _keyStroke;
            set {
                // A null stroke or a None key clears both settings instead of storing a
                // modifier-only stroke.
                if (value == null || value.Item2 == PhysicalKey.None) {
                    Deactivate();
                    return;
                }
                Activate(value.Item1, value.Item2);
            }
        }

        /// <summary>
        /// Only the key setting decides this; a leftover modifier value with key 0 still counts as
        /// inactive.
        /// </summary>
        public bool IsActive => _pureKey.ActiveValue != 0;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The active KeyModifiers of the hotkey.
        /// </summary>
        private KeyModifiers Modifiers => (KeyModifiers)_modifierKeys.ActiveValue;

        /// <summary>
        /// The active key of the hotkey.
        /// </summary>
        private PhysicalKey Key => (PhysicalKey)_pureKey.ActiveValue;

        public bool CanSetToDefault => _pureKey.CanSetToDefault && _modifierKeys.CanSetToDefault;

        /// <summary>
        /// Hotkeys cannot be locked; setting this throws.
        /// </summary>
        public bool IsLocked {
            get => false;
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// Creates a new HotKey from two delegating settings and activates it if these both have active values.
        /// This HotKey is not trusted and may not be a valid HotKey in the Eltador HotKey system.
        /// <see cref="PhysicalKey.None"/> as key will deactivate this HotKey.
        /// </summary>
        /// <param name="modifierKeys">The <see cref="KeyModifiers"/> wrapped in an int to differentiate between the scancode setting.</param>
        /// <param name="pureKey">The key of the pressed hotkey as a scancode, wrapped in an int to evade casting errors at compile time. Should be at least out of the letter, number or symbol domain.</param>
        public HotKey(ICurrentSingleSetting<int> modifierKeys, ICurrentSingleSetting<int> pureKey) {
            _modifierKeys = modifierKeys;
            _pureKey = pureKey;
            // Either setting changing from outside rebuilds or clears the cached stroke.
            modifierKeys.PropertyChanged += SettingsOnPropertyChanged;
            pureKey.PropertyChanged += SettingsOnPropertyChanged;

            // With no stored key the stroke stays null, and the stored modifiers are left as they
            // are.
            if (Key != PhysicalKey.None) {
                _keyStroke = new KeyStroke(Modifiers, Key);
            }
        }

        private void SettingsOnPropertyChanged(object sender, PropertyChangedEventArgs args) {
            // _isChanging blocks re-entry while Activate or Deactivate write both settings;
            // without it, the first write would fire this handler with half-updated values.
            if (_isChanging || args.PropertyName != nameof(ICurrentSetting.ActiveValue)) return;

            //Checks whether one of the settings was changed by something else.
            if (Key == PhysicalKey.None) {
                Deactivate();
                return;
            }
            // If writing back fails, both settings are cleared so they never keep a mixed pair,
            // and the exception is rethrown.
            try {

                Activate(Modifiers, Key);
            }
            catch {
                Deactivate();
                throw;
            }
        }

        private void Activate(KeyModifiers modifierKeys, PhysicalKey key) {
            if (key == PhysicalKey.None) {
                throw new ArgumentException("A key must be provided.", nameof(key));
            }
            // The cache is set before the writes, so it already holds the new stroke if a setting
            // throws.
            _keyStroke = new KeyStroke(modifierKeys, key);
            _isChanging = true;
            try {
                // Modifiers are written before the key. The try/finally resets the guard even if a
                // write throws.
                _modifierKeys.ActiveValue = (int) modifierKeys;
                _pureKey.ActiveValue = (int) key;
            }
            finally {
                _isChanging = false;
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(KeyStroke)));
        }

        private void Deactivate() {
            _keyStroke = null;
            _isChanging = true;
            try {
                _modifierKeys.ActiveValue = 0;
                _pureKey.ActiveValue = 0;
            }
            finally {
                _isChanging = false;
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(KeyStroke)));
        }

        /// <summary>
        /// Short-circuits: if the key cannot be reset, the modifiers are not reset.
        /// </summary>
        public bool SetToDefault() => _pureKey.SetToDefault() && _modifierKeys.SetToDefault();
    }
}
