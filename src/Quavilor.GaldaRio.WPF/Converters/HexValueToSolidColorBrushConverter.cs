/*
 * Turns a bound hex colour string into a brush; null or empty input gets a transparent brush
 * without reaching the parser.
 */
using Quavilor.GaldaRio.WPF.Util;
using System;
using System.Windows.Media;

namespace Quavilor.GaldaRio.WPF.Converters
{
    /// <summary>
    /// Converting a Hex value to a SolidColor value
    /// </summary>
    internal class HexValueToSolidColorBrushConverter : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (string.IsNullOrEmpty(value?.ToString()))
            {
                return new SolidColorBrush(Colors.Transparent);
            }
            else
            {
                // Any other text is handed to the colour picker helper, and its result is returned
                // unchanged.
                return ColorPickerUtil.ConvertHexToSolidColorBrush(value?.ToString());
            }
        }
    }
}
