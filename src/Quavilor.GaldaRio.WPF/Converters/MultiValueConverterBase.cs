using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quavilor.GaldaRio.WPF.Converters
{
    /// <summary>
    /// Base of the one-way multi-value converters; ProvideValue returns this instance.
    /// </summary>
    internal abstract class MultiValueConverterBase : MarkupExtension, IMultiValueConverter
    {
        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

        /// <summary>
        /// One-way only: not supported.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
