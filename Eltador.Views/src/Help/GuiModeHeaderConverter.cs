/*
 * Turns a GuiMode value into the localized header text shown for that mode, adding the mode's
 * hotkey letter in brackets for each named mode. The binding entry point accepts only GuiMode
 * values and hands them to the static Convert(GuiMode), which code can also call directly. The
 * shared Default instance lets bindings reuse one converter instead of creating their own.
 */
using Avalonia;
using Avalonia.Data.Converters;
using Eltador.AvaloniaTheme;
using Eltador.Localization;
using Eltador.ViewModels;
using System;
using System.Globalization;
using System.Text;

namespace Eltador.Views.Help
{
    public class GuiModeHeaderConverter : IValueConverter
    {
        public static GuiModeHeaderConverter Default { get; } = new GuiModeHeaderConverter();

        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            GuiMode guiMode;
            // Any other input, including null, returns AvaloniaProperty.UnsetValue, which tells
            // the binding that no value was produced instead of passing on a wrong string.
            if (value is GuiMode mode)
            {
                guiMode = mode;
            }
            else
            {
                return AvaloniaProperty.UnsetValue;
            }

            return Convert(guiMode);
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static string Convert(GuiMode guiMode)
        {
            string modusTitle;
            // Each named mode is built as its title, a space, then the key label in brackets. For
            // example, Bim with PhysicalKey.B gives the Bim title followed by " [" plus whatever
            // label PhysicalKeyToStringConverter returns for B and "]".
            switch (guiMode)
            {
                case GuiMode.Bim:
                    modusTitle = Eltador.Localization.Bim.ModusTitle + " [" + PhysicalKeyToStringConverter.Convert(Avalonia.Input.PhysicalKey.B) + "]";
                    break;
                case GuiMode.Collaboration:
                    modusTitle = Eltador.Localization.Collaboration.ModusTitle + " [" + PhysicalKeyToStringConverter.Convert(Avalonia.Input.PhysicalKey.C) + "]";
                    break;
                case GuiMode.Video:
                    modusTitle = Commands.VideoEditor_Title + " [" + PhysicalKeyToStringConverter.Convert(Avalonia.Input.PhysicalKey.V) + "]";
                    break;
                case GuiMode.ViewManager:
                    modusTitle = Eltador.Localization.ViewManagement.ModusTitle + " [" + PhysicalKeyToStringConverter.Convert(Avalonia.Input.PhysicalKey.F) + "]";
                    break;
                case GuiMode.AssetLibrary:
                    modusTitle = Commands.AssetLibrary_Title + " [" + PhysicalKeyToStringConverter.Convert(Avalonia.Input.PhysicalKey.L) + "]";
                    break;
                case GuiMode.SiteContext:
                    modusTitle = Eltador.Localization.SiteContext.ModusTitle + " [" + PhysicalKeyToStringConverter.Convert(Avalonia.Input.PhysicalKey.O) + "]";
                    break;
                case GuiMode.BuildingPerformance:
                    modusTitle = Eltador.Localization.BuildingPerformance.ModusTitle + " [" + PhysicalKeyToStringConverter.Convert(Avalonia.Input.PhysicalKey.N) + "]";
                    break;
                // Light management puts the localized beta text in parentheses between the title
                // and the key label.
                case GuiMode.LightManagement:
                    modusTitle = $"{Eltador.Localization.LightManagement.ModusTitle} ({Miscellaneous.Beta_Text}) [{PhysicalKeyToStringConverter.Convert(Avalonia.Input.PhysicalKey.J)}]";
                    break;
                // Any mode not listed above gets the default mode title with no key suffix.
                default:
                    modusTitle = Miscellaneous.DefaultMode_Title;
                    break;
            }
            return modusTitle;
        }
    }
}
