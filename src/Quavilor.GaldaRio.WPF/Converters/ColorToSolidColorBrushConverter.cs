/*
 * Wraps a Color in a new SolidColorBrush for binding a Color property to a Brush property. A
 * non-Color input, null included, returns DependencyProperty.UnsetValue instead of a brush.
 */
using System;
using System.Globalization;
using System.Windows.Media;

namespace Quavilor.GaldaRio.WPF.Converters
{
    internal class ColorToSolidColorBrushConverter : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color retColor;
            if(value != null && value is Color)
            {
                retColor = (Color)value;
            }
            else
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            // Each call makes a fresh brush; none is shared between conversions.
            return new SolidColorBrush(retColor);
        }
    }
}
