/*
 * Maps an AnchorPoint, or an int cast to one, onto Avalonia's HorizontalAlignment or
 * VerticalAlignment, choosing which by the binding's target type. Bindings can share the static
 * Instance, and the two static mapping methods can also be called directly from code. Conversion
 * runs in one direction only.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Eltador.BasicTypes;
using System;
using System.Globalization;

namespace Eltador.Views.Settings.RendererWindow
{
    public class AnchorPointToAlignmentConverter : IValueConverter
    {
        /// <summary>
        /// The converter holds no fields, so a single shared instance can serve every binding.
        /// </summary>
        public static AnchorPointToAlignmentConverter Instance { get; } = new AnchorPointToAlignmentConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The int is cast without a range check. A number that matches no named AnchorPoint
            // falls through to the default branch of the mapping switch and throws
            // NotImplementedException there.
            if (value is int intValue)
            {
                value = (AnchorPoint)intValue;
            }

            if (value is AnchorPoint anchorPointValue)
            {
                if (targetType == typeof(VerticalAlignment))
                {
                    return ConvertToVertical(anchorPointValue);
                }
                else if (targetType == typeof(HorizontalAlignment))
                {
                    return ConvertToHorizontal(anchorPointValue);
                }
            }
            // Reached for null or any other value type, or for a target type other than the two
            // alignment enums.
            throw new NotSupportedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static HorizontalAlignment ConvertToHorizontal(AnchorPoint value)
        {
            // The column comes from the left or right part of the name. Top, Center and Bottom
            // name no side, so they centre; for example, LeftBottom gives Left.
            switch (value)
            {
                case AnchorPoint.Left:
                case AnchorPoint.LeftCenter:
                case AnchorPoint.LeftBottom:
                    return HorizontalAlignment.Left;
                case AnchorPoint.Top:
                case AnchorPoint.Center:
                case AnchorPoint.Bottom:
                    return HorizontalAlignment.Center;
                case AnchorPoint.Right:
                case AnchorPoint.RightCenter:
                case AnchorPoint.RightBottom:
                    return HorizontalAlignment.Right;
                default:
                    throw new NotImplementedException();
            }
        }
        public static VerticalAlignment ConvertToVertical(AnchorPoint value)
        {
            // Plain Left, Top and Right count as top-edge anchors. So LeftCenter gives Center,
            // while Right gives Top.
            switch (value)
            {
                case AnchorPoint.LeftCenter:
                case AnchorPoint.RightCenter:
                case AnchorPoint.Center:
                    return VerticalAlignment.Center;
                case AnchorPoint.Left:
                case AnchorPoint.Top:
                case AnchorPoint.Right:
                    return VerticalAlignment.Top;
                case AnchorPoint.LeftBottom:
                case AnchorPoint.Bottom:
                case AnchorPoint.RightBottom:
                    return VerticalAlignment.Bottom;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
