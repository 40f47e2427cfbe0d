/*
 * Turns a light edit strategy type into a Bitmap loaded from an image packaged in the
 * Eltador.Views assembly, choosing the file name by exact type match. Each call opens the asset
 * and builds a new Bitmap; nothing is cached. A value that is not a Type gives null, and an
 * unlisted type throws.
 */
#region using

using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Eltador.ViewModels.CustomObjects;
using System;
using System.Globalization;

#endregion

namespace Eltador.Views.CustomObjects
{
    /// <summary>
    /// Converts the LightEditStrategy Type to the corresponding icon as a Bitmap object
    /// </summary>
    internal class LightEditStrategyTypeToImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// One shared instance is exposed for use from markup; the converter holds no state.
        /// </summary>
        private static readonly LightEditStrategyTypeToImageSourceConverter instance = new LightEditStrategyTypeToImageSourceConverter();
        public static LightEditStrategyTypeToImageSourceConverter Instance => instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Type type)
            {
                string imageFileName;

                if (type == typeof(SphericalLightStrategy))
                {
                    imageFileName = "sphere.png";
                }
                else if (type == typeof(SpotLightStrategy))
                {
                    imageFileName = "spot.png";
                }
                else if (type == typeof(IesLightEditStrategy))
                {
                    // IES lights reuse the spot light image.
                    imageFileName = "spot.png";
                }
                else if (type == typeof(LinearLightStrategy))
                {
                    imageFileName = "line.png";
                }
                else if (type == typeof(RectangularLightStrategy))
                {
                    imageFileName = "rectangle.png";
                }
                else if (type == typeof(DiskLightStrategy))
                {
                    imageFileName = "disk.png";
                }
                else
                {
                    throw new NotImplementedException();
                }

                // The file name must exist under Resources/CustomObjects in the Eltador.Views
                // assembly, or AssetLoader.Open throws.
                var imagePath = $"avares://Eltador.Views/Resources/CustomObjects/{imageFileName}";
                // The stream is disposed when the block exits, after the Bitmap has been built
                // from it.
                using (var stream = AssetLoader.Open(new Uri(imagePath)))
                {
                    return new Bitmap(stream);
                }
            }

            // Returns null rather than UnsetValue for input that is not a Type, unlike the theme
            // converter.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
