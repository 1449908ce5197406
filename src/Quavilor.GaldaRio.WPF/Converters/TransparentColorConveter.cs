using System;
using System.Windows;

namespace Quavilor.GaldaRio.WPF.Converters
{
    /// <summary>
    /// Converting a transparent color value to apply control opacity
    /// It is necessary in HighContrastMode.
    /// </summary>
    internal class TransparentColorConveter : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is System.Windows.Media.Color)
            {
                System.Windows.Media.Color color = (System.Windows.Media.Color)value;
                // A missing or non-numeric parameter means fully opaque. The parameter is an
                // opacity from 0 to 1, written with a dot as in XAML; 0.5 gives alpha
                // round(127.5) = 128, and values outside 0 to 1 are held to it.
                if (parameter == null || !double.TryParse(parameter.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double alpha))
                {
                    alpha = 1;
                }

                // The source alpha is discarded and replaced entirely by the parameter.
                return System.Windows.Media.Color.FromArgb(
                    (byte)System.Math.Round(255 * System.Math.Max(0, System.Math.Min(1, alpha))),
                    color.R,
                    color.G,
                    color.B);
            }

            return DependencyProperty.UnsetValue;
        }
    }
}
