/*
 * Builds a hotkey from successive key events while the user presses a combination, and raises
 * StateChanged after every update or reset so a view can refresh. Each event replaces the modifier
 * flags. A non-modifier key replaces the stored main key. A prohibited key pressed without
 * modifiers clears the whole combination.
 */
using Avalonia.Input;
using System.Collections.Generic;
using System;

namespace Eltador.Views.Hotkeys {
    public sealed class HotKeySelectionHelper : IHotKeySelectHelper {
        /// <summary>
        /// Both left and right variants map to their flag, so no modifier key is ever stored as the
        /// main key.
        /// </summary>
        private static readonly Dictionary<PhysicalKey, KeyModifiers> Modifiers =
            new Dictionary<PhysicalKey, KeyModifiers> {
                {PhysicalKey.ShiftLeft, KeyModifiers.Shift},
                {PhysicalKey.ShiftRight, KeyModifiers.Shift},
                {PhysicalKey.ControlLeft, KeyModifiers.Control},
                {PhysicalKey.ControlRight, KeyModifiers.Control},
                {PhysicalKey.AltLeft, KeyModifiers.Alt},
                {PhysicalKey.AltRight, KeyModifiers.Alt},
                {PhysicalKey.MetaLeft, KeyModifiers.Meta},
                {PhysicalKey.MetaRight, KeyModifiers.Meta },
            };

        /// <summary>
        /// Keys that are rejected as a hotkey when no modifier is held.
        /// </summary>
        private static readonly List<PhysicalKey> ProhibitedUnmodifiedKeys = new List<PhysicalKey> {
            //Editing
            PhysicalKey.Enter,
            PhysicalKey.NumPadEnter,
            PhysicalKey.Escape,
            PhysicalKey.Space,
            PhysicalKey.Delete,
            PhysicalKey.Backspace,
            // Modifiers
            PhysicalKey.MetaLeft,
            PhysicalKey.MetaRight,
        };

        public event EventHandler StateChanged;
        private PhysicalKey _key;
        private KeyModifiers _keyModifiers;

        public bool HasFullHotKey => _key != PhysicalKey.None;

        /// <summary>
        /// This is true whenever no modifier is held, even if a main key is set.
        /// </summary>
        public bool IsDangerousHotKey => _keyModifiers == KeyModifiers.None;

        public KeyStroke GetActiveHotKey() => new KeyStroke(_keyModifiers, _key);

        public void UpdateHotKey(KeyEventArgs e) {
            _keyModifiers = e.KeyModifiers;
            // For example, pressing Ctrl alone sets Control and leaves _key unchanged. Then
            // pressing K stores K, so the active stroke becomes Control with K.
            if (!Modifiers.ContainsKey(e.PhysicalKey)){
                _key = e.PhysicalKey;
            }
            Update();
        }

        public void Reset() {
            _keyModifiers = KeyModifiers.None;
            _key = PhysicalKey.None;
            RaiseStateChanged();
        }

        private void Update() {
            // Enter alone clears both fields, so HasFullHotKey becomes false, while Ctrl with
            // Enter is kept.
            if (ProhibitedUnmodifiedKeys.Contains(_key) && _keyModifiers == KeyModifiers.None) {
                _keyModifiers = KeyModifiers.None;
                _key = PhysicalKey.None;
            }
            RaiseStateChanged();
        }

        private void RaiseStateChanged() {
            StateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
