/*
 * Tracks a hotkey captured from key events, exposing completeness, dangerousness, reset and a
 * change notification.
 */
using System;
using Avalonia.Input;

namespace Eltador.Views.Hotkeys
{
    public interface IHotKeySelectHelper
    {
        public event EventHandler StateChanged;

        bool IsDangerousHotKey { get; }

        bool HasFullHotKey { get; }

        KeyStroke GetActiveHotKey();

        void UpdateHotKey(KeyEventArgs e);

        void Reset();
    }
}
