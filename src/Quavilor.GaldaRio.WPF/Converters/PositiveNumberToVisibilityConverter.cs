using System;
using System.Windows;

namespace Quavilor.GaldaRio.WPF.Converters
{
    /// <summary>
    /// PositiveNumberToVisibilityConverter
    /// </summary>
    internal class PositiveNumberToVisibilityConverter : ConverterBase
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
            // Parsing uses the current thread culture, not the converter culture. Null,
            // non-numeric text, zero and negatives all collapse, and so does NaN, because NaN > 0
            // is false.
            if (value != null && double.TryParse(value.ToString(), out double result))
            {
                return result > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }
    }
}
