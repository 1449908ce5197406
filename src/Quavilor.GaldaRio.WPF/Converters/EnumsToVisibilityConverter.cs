/*
 * Shows or hides an element depending on whether a bound enum value matches one of the names
 * listed in the converter parameter. In reverse, it yields the parameter's value once the element
 * becomes visible. Parse failures collapse the element instead of throwing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Quavilor.GaldaRio.WPF.Converters
{
    /// <summary>
    /// EnumsToVisibilityConverter
    /// </summary>
    internal class EnumsToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Converts the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Without both a value and a list to compare against, nothing can match.
            if (value == null || parameter == null)
            {
                return Visibility.Collapsed;
            }

            try
            {
                Type enumType = value.GetType();
                // Parsing the value's own text normalises it to its name; a non-enum value throws
                // here and ends in the catch, giving Collapsed.
                string valueEnum = Enum.Parse(enumType, value.ToString()).ToString();

                // For value Mode.B and parameter "A,B", item A fails the compare, item B matches
                // and Visible is returned; a name not in the enum throws and stops the scan.
                foreach (string item in parameter.ToString().Split(','))
                {
                    string parameterEnum = Enum.Parse(enumType, item).ToString();
                    if (valueEnum.Equals(parameterEnum))
                    {
                        return Visibility.Visible;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return Visibility.Collapsed;
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return DependencyProperty.UnsetValue;
            }

            try
            {
                // Only Visible maps back; Hidden, Collapsed or unparsable input leaves the source
                // untouched through UnsetValue.
                if (Enum.TryParse(value.ToString(), out Visibility visibility) && visibility == Visibility.Visible)
                {
                    return Enum.Parse(targetType, parameter.ToString());
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return DependencyProperty.UnsetValue;
        }
    }
}
