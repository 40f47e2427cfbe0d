/*
 * Pairs modifier flags (Item1) with a physical key (Item2). Tuple equality compares both values.
 */
using Avalonia.Input;
using System;

namespace Eltador.Views.Hotkeys {
    public class KeyStroke : Tuple<KeyModifiers, PhysicalKey> {
        public KeyStroke(KeyModifiers modifier, PhysicalKey key) : base(modifier, key) { }
    }
}
