using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quavilor.GaldaRio.WPF.Converters
{
    /// <summary>
    /// Converting a Visibility value to a value
    /// </summary>
    internal class VisibilityToValueConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Gets or sets a value that is returned when the source value is a Visibility.Visible.
        /// </summary>
        public object TrueValue { get; set; }

        /// <summary>
        /// Gets or sets a value that is returned when the source value is not Visibility.Visible.
        /// </summary>
        public object FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is parsed by name, so both Visibility values and matching strings are
            // accepted.
            if (value == null || Enum.TryParse(value.ToString(), out Visibility visibility) == false)
            {
                return DependencyProperty.UnsetValue;
            }

            // TrueValue and FalseValue must be assignable to the binding target type; for example, a
            // boxed int bound to a double property yields UnsetValue instead of being converted.
            if (TrueValue != null && !targetType.IsInstanceOfType(TrueValue))
            {
                return DependencyProperty.UnsetValue;
            }

            if (FalseValue != null && !targetType.IsInstanceOfType(FalseValue))
            {
                return DependencyProperty.UnsetValue;
            }

            // Hidden and Collapsed both select FalseValue. A null TrueValue or FalseValue is
            // returned as null.
            return visibility != Visibility.Visible ? FalseValue : TrueValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The instance itself is the converter, so it can be used inline in XAML as a markup
            // extension.
            return this;
        }
    }
}
