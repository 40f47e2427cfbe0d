/*
 * Turns LightType, LightShape and LightDistribution enum values into display names taken from the
 * aliased LightManagement string class. Any value it cannot name raises an exception instead of
 * producing fallback text.
 */
using System;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.LightManagement;
using Eltador.Localization;

namespace Eltador.Views.LightManagement
{
    using LightManagement = Eltador.Localization.LightManagement;

    public sealed class LightTypeToNameConverter : MarkupValueConverter
    {
        /// <summary>
        /// Only value is read; targetType, parameter and culture are ignored. The strings come from
        /// the resource properties as they are.
        /// </summary>
        public override Object Convert(Object value, System.Type targetType, Object? parameter, System.Globalization.CultureInfo culture)
        {
            switch (value)
            {
                // The type patterns choose the inner switch by the boxed enum's runtime type, so
                // each enum has its own set of names even where members share a name, such as
                // Point.
                case LightType lightType:
                    switch (lightType)
                    {
                        case LightType.Point: return LightManagement.LightType_Point_Name;
                        case LightType.Spot: return LightManagement.LightType_Spot_Name;
                        // LightType.Ies maps to the key spelled LightType_IES_Name, with a
                        // different capitalization from the enum member.
                        case LightType.Ies: return LightManagement.LightType_IES_Name;
                        case LightType.Line: return LightManagement.LightType_Line_Name;
                        case LightType.Rectangular: return LightManagement.LightType_Rectangular_Name;
                        case LightType.Disk: return LightManagement.LightType_Disk_Name;
                        case LightType.SelfIlluminated: return LightManagement.LightType_SelfIlluminated_Name;
                        case LightType.Complex: return LightManagement.LightType_Complex_Name;
                    }
                    // A LightType member that has no case here breaks out to the exception below
                    // rather than returning an empty name.
                    break;
                case LightShape lightShape:
                    switch (lightShape)
                    {
                        case LightShape.Point: return LightManagement.LightShape_Point_Name;
                        case LightShape.Line: return LightManagement.LightShape_Line_Name;
                        case LightShape.Rect: return LightManagement.LightShape_Rect_Name;
                        case LightShape.Circle: return LightManagement.LightShape_Circle_Name;
                    }
                    break;
                case LightDistribution lightDistribution:
                    switch (lightDistribution)
                    {
                        case LightDistribution.Spherical: return LightManagement.LightDistribution_Spherical_Name;
                        case LightDistribution.Hemispherical: return LightManagement.LightDistribution_Hemispherical_Name;
                        case LightDistribution.Spot: return LightManagement.LightDistribution_Spot_Name;
                        case LightDistribution.PhotometricWeb: return LightManagement.LightDistribution_PhotometricWeb_Name;
                    }
                    break;
            }

            // Null values, values of any other type and enum members without a case all end here
            // with NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
