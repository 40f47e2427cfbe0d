/*
 * Turns a light edit strategy type into its display name, read from the SketchUp localized string
 * resources. Types are matched exactly. A value that is not a Type gives an empty string, and an
 * unlisted type throws.
 */
#region using

using Avalonia.Data.Converters;
using Eltador.Localization;
using Eltador.ViewModels.CustomObjects;
using System;
using System.Globalization;

#endregion

namespace Eltador.Views.CustomObjects
{
    /// <summary>
    /// Converts the LightEditStrategy Type to the corresponding name as a string object
    /// </summary>
    internal class LightEditStrategyTypeToTextConverter : IValueConverter
    {
        /// <summary>
        /// One shared instance is exposed for use from markup; the converter holds no state.
        /// </summary>
        private static readonly LightEditStrategyTypeToTextConverter instance = new LightEditStrategyTypeToTextConverter();
        public static LightEditStrategyTypeToTextConverter Instance => instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Type type)
            {
                if (type == typeof(SphericalLightStrategy))
                {
                    // The culture argument is ignored. The text comes from the SketchUp resource
                    // properties as they resolve at the time of the call.
                    return SketchUp.LightEdit_Spherical_Title;
                }
                else if (type == typeof(SpotLightStrategy))
                {
                    return SketchUp.LightEdit_Spotlight_Title;
                }
                else if (type == typeof(IesLightEditStrategy))
                {
                    // IES lights take their name from an object name resource rather than a
                    // LightEdit title like the other types.
                    return SketchUp.Objects_Lights_IES_Name;
                }
                else if (type == typeof(LinearLightStrategy))
                {
                    return SketchUp.LightEdit_Linear_Title;
                }
                else if (type == typeof(RectangularLightStrategy))
                {
                    return SketchUp.LightEdit_Rect_Title;
                }
                else if (type == typeof(DiskLightStrategy))
                {
                    return SketchUp.LightEdit_Disk_Title;
                }
                else
                {
                    throw new NotImplementedException();
                }
            }

            // An empty string rather than null leaves a bound text blank when the input is not a
            // Type.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so bindings using this converter must be one-way.
            throw new NotImplementedException();
        }
    }
}
