/*
 * Maps a boolean-like input to one of two configured objects, TrueValue or FalseValue, for one-way
 * bindings. The converter is also a MarkupExtension that returns itself, so XAML can create it
 * inline with both values set and no resource entry. Any input that cannot be read as a bool gives
 * DependencyProperty.UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quavilor.GaldaRio.WPF.Converters
{
    internal class BooleanToValueConverter : MarkupExtension, IValueConverter
    {
        public object TrueValue
        {
            get;
            set;
        }

        public object FalseValue
        {
            get;
            set;
        }

        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            bool realValue;

            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // Parsing value.ToString() accepts a bool or a string such as "true" or "False" (case
            // is ignored); "1", "yes" or any other text fails and returns UnsetValue.
            if (!bool.TryParse(value.ToString(), out realValue))
            {
                return DependencyProperty.UnsetValue;
            }

            // A value that cannot be assigned to targetType makes the conversion fail; a null
            // TrueValue or FalseValue skips this check and may be returned.
            if (TrueValue != null && !targetType.IsInstanceOfType(TrueValue))
            {
                return DependencyProperty.UnsetValue;
            }

            if (FalseValue != null && !targetType.IsInstanceOfType(FalseValue))
            {
                return DependencyProperty.UnsetValue;
            }

            // Both type checks run before the choice, so an unassignable FalseValue makes even a
            // true input fail.
            if (realValue == false)
            {
                return FalseValue;
            }

            return TrueValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // Conversion is one-way only; a TwoWay binding that writes back gets UnsetValue and
            // leaves the source unchanged.
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Returning this makes the markup instance, with its TrueValue and FalseValue, the
        /// converter the binding uses.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
