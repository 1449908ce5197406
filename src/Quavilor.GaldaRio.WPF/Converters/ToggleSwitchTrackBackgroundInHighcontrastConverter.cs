using Quavilor.GaldaRio.WPF.AppTheme;
using System;
using System.Windows;
using System.Windows.Media;

namespace Quavilor.GaldaRio.WPF.Converters
{
    /// <summary>
    /// Converter used when binding the value of a ToggleSwitch as a path in HighContrast mode.
    /// Source: int
    /// Target: SolidColorBrush
    /// </summary>
    internal class ToggleSwitchTrackBackgroundInHighcontrastConverter : ConverterBase
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// value
        /// </returns>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var retSolidColorBrush = new SolidColorBrush(Colors.Transparent);
            // Outside high contrast the track is always transparent, and no resource lookup
            // happens.
            if (!HighContrastHelper.IsHighContrast())
            {
                return retSolidColorBrush;
            }

            // A new dictionary is loaded from the theme XAML on every call.
            var rd = new ResourceDictionary { Source = new Uri("/Quavilor.GaldaRio.WPF;Component/Themes/HighContrast/ThemeResources.xaml", UriKind.RelativeOrAbsolute) };
            int? toggleValue;
            // Only a boxed int is accepted; other numeric types, such as double, produce a
            // transparent brush.
            if (value != null && value is int)
            {
                toggleValue = (int)value;
            }
            else
            {
                return retSolidColorBrush;
            }

            // The as cast yields null if a key is missing or is not a SolidColorBrush, and the
            // .Color access below then throws.
            var offBrush = rd["GaldaRioToggleSwitchOffNormalTrackBackground"] as SolidColorBrush;
            var onBrush = rd["GaldaRioToggleSwitchOnNormalTrackBackground"] as SolidColorBrush;
            return GetTrackBackground(toggleValue.Value, offBrush.Color, onBrush.Color);
        }

        /// <summary>
        /// Create a SolidColorBrush with the GradientColor.
        /// </summary>
        /// <param name="value">The gradient value.</param>
        /// <param name="startColor">Start color.</param>
        /// <param name="endColor">End color.</param>
        /// <returns></returns>
        private SolidColorBrush GetTrackBackground(double value, Color startColor, Color endColor)
        {
            // Maps the toggle value to a fraction (v+1)/5: -1 gives 0, the off colour; 4 gives 1,
            // the on colour; 1 gives 0.4. Values outside -1..4 extrapolate past the endpoints.
            return new SolidColorBrush(GetGradientColor((value + 1) / 5, startColor, endColor));
        }

        /// <summary>
        /// Get the gradient color by percentage
        /// </summary>
        /// <param name="percentage">The gradient percentage.</param>
        /// <param name="Start">The start color.</param>
        /// <param name="End">The end color.</param>
        /// <returns></returns>
        private Color GetGradientColor(double percentage, Color Start, Color End)
        {
            return GetColorInterpolation(Start, End, percentage);
        }

        /// <summary>
        /// Get Interpolation Color
        /// </summary>
        /// <param name="start">The new color to start with.</param>
        /// <param name="end">The new color to end with.</param>
        /// <param name="percentage">The gradient percentage.</param>
        /// <returns></returns>
        private Color GetColorInterpolation(Color start, Color end, double percentage)
        {
            // Each channel is cast to byte without clamping, so extrapolated results wrap around
            // instead of saturating.
            return Color.FromArgb(
                (byte)GetLinearInterpolation(start.A, end.A, percentage),
                (byte)GetLinearInterpolation(start.R, end.R, percentage),
                (byte)GetLinearInterpolation(start.G, end.G, percentage),
                (byte)GetLinearInterpolation(start.B, end.B, percentage));
        }

        /// <summary>
        /// Gets the interpolation value for position.
        /// </summary>
        /// <param name="start">The start value of the gradient.</param>
        /// <param name="end">The end value of the gradient.</param>
        /// <param name="percentage">The gardient percentage.</param>
        /// <returns></returns>
        private int GetLinearInterpolation(int start, int end, double percentage)
        {
            // Example: start 0, end 200, fraction 0.4 gives 0 + round(80) = 80.
            return start + (int)Math.Round(percentage * (end - start));
        }
    }
}
