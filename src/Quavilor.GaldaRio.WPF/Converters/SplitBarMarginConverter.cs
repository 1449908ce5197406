using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Quavilor.GaldaRio.WPF.Converters
{
    /// <summary>
    /// Builds the margin for a splitter bar from the DragIncrement distance, extending the bar
    /// outward by a few pixels on each side.
    /// </summary>
    internal class SplitBarMarginConverter : ConverterBase
    {
        /// <summary>
        /// Converts the value.
        /// </summary>
        /// <param name="value">The DragIncrement Value.</param>
        /// <param name="targetType">The type of the target.</param>
        /// <param name="parameter">The parameter. use to Columns or Rows direction.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Needs a boxed double value and a GridResizeDirection parameter; any other types
            // leave the binding unset.
            if (!(value is double distance) || !(parameter is GridResizeDirection direction))
            {
                return DependencyProperty.UnsetValue;
            }
            if (direction == GridResizeDirection.Columns)
            {
                // With distance 6 the offset is 6 - 6 + 1 = 1, giving a left margin of 1; larger
                // increments shift the bar by the same amount.
                return new Thickness() { Left = distance - 6 + 1, Top = -2, Right = -3, Bottom = -2 };
            }
            else if (direction == GridResizeDirection.Rows)
            {
                return new Thickness() { Left = -2, Top = distance - 6 + 1, Right = -2, Bottom = -3 };
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
