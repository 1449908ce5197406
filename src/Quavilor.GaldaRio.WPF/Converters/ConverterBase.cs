using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quavilor.GaldaRio.WPF.Converters
{
    /// <summary>
    /// Base of the one-way value converters; being a MarkupExtension, a converter can be used
    /// inline in XAML, and ProvideValue returns this instance.
    /// </summary>
    internal abstract class ConverterBase : MarkupExtension, IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        /// <summary>
        /// One-way only: writing back never changes the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
