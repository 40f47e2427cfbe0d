using System.Text;
using Avalonia.Input;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.Hotkeys {
    public static class HotKeyFormatter {
        /// <summary>
        /// Tries to format a, keyboard language based, HotKey to a representative string.
        /// </summary>
        /// <param name="hotkey">The HotKey which shall be represented by the string.</param>
        /// <returns>A string representation of the HotKey.</returns>
        public static string FormatLocalizedKey(HotKey hotkey) {
            // An inactive hotkey gives an empty string.
            if (hotkey.KeyStroke == null) {
                return string.Empty;
            }

            return FormatLocalizedKey(hotkey.KeyStroke);
        }

        /// <summary>
        /// Tries to format a, keyboard language based, KeyStroke to a representative string.
        /// </summary>
        /// <param name="keyStroke">The KeyStroke which shall be represented by the string.<</param>
        /// <returns>A string representation of the KeyStroke.</returns>
        public static string FormatLocalizedKey(KeyStroke keyStroke) {
            // Modifiers are always listed in the order Ctrl, Alt, Shift, Meta, each shown with its
            // left-key label. Example: Control|Shift with K gives "Ctrl + Shift + K", using the
            // keyboard layout's labels.
            var modifiers = keyStroke.Item1;
            var key = keyStroke.Item2;
            var stringBuilder = new StringBuilder();
            if (modifiers.HasFlag(KeyModifiers.Control)) {
                stringBuilder.Append($"{PhysicalKeyToStringConverter.Convert(PhysicalKey.ControlLeft)} + ");
            }
            if (modifiers.HasFlag(KeyModifiers.Alt)) {
                stringBuilder.Append($"{PhysicalKeyToStringConverter.Convert(PhysicalKey.AltLeft)} + ");
            }
            if (modifiers.HasFlag(KeyModifiers.Shift)) {
                stringBuilder.Append($"{PhysicalKeyToStringConverter.Convert(PhysicalKey.ShiftLeft)} + ");
            }
            if (modifiers.HasFlag(KeyModifiers.Meta)) {
                stringBuilder.Append($"{PhysicalKeyToStringConverter.Convert(PhysicalKey.MetaLeft)} + ");
            }
            // With a None key the result ends in " + ", or is empty when there are no modifiers.
            if (key != PhysicalKey.None) {
                stringBuilder.Append(PhysicalKeyToStringConverter.Convert(key));
            }
            return stringBuilder.ToString();
        }
    }
}
