using System;
using System.Windows;

namespace Quavilor.GaldaRio.WPF.Converters
{
    /// <summary>
    /// EmptyStringToVisibilityConverter
    /// </summary>
    internal class EmptyStringToVisibilityConverter : ConverterBase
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
            // Null, an empty string, or a value whose ToString() is empty shows the element; any
            // other text collapses it. A whitespace-only string counts as non-empty.
            return string.IsNullOrEmpty(value?.ToString()) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
