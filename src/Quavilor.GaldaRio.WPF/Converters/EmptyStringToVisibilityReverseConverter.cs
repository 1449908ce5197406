using System;
using System.Windows;

namespace Quavilor.GaldaRio.WPF.Converters
{
    /// <summary>
    /// Converting Empty String to Visibility. (reverse)
    /// </summary>
    internal class EmptyStringToVisibilityReverseConverter : ConverterBase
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
            // Inverse of EmptyStringToVisibilityConverter: null or empty text collapses the
            // element, and any other text, whitespace included, shows it.
            return string.IsNullOrEmpty(value?.ToString()) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
