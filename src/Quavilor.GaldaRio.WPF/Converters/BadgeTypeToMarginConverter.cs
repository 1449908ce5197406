/*
 * Chooses a margin for a badge control from its runtime type: DotBadge, TextBadge and NumberBadge
 * each map to their own Thickness field. Any other value, null included, returns
 * DependencyProperty.UnsetValue, so the binding falls back to its FallbackValue or the property's
 * default.
 */
using Quavilor.GaldaRio.WPF.Controls;
using System;
using System.Globalization;
using System.Windows;

namespace Quavilor.GaldaRio.WPF.Converters
{
    internal class BadgeTypeToMarginConverter : ConverterBase
    {
        /// <summary>
        /// Thickness takes left, top, right and bottom, so a dot badge is pushed 5 down and 5 in
        /// from the right edge, against 2 and 4 for text and number badges.
        /// </summary>
        private Thickness _dotBadgeMargin = new Thickness(0, 5, 5, 0);
        private Thickness _textBadgeMargin = new Thickness(0, 2, 4, 0);
        private Thickness _numberBadgeMargin = new Thickness(0, 2, 4, 0);

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {         
            if(value is DotBadge)
            {
                return _dotBadgeMargin;
            }
            else if(value is TextBadge)
            {
                return _textBadgeMargin;
            }
            else if (value is NumberBadge)
            {
                return _numberBadgeMargin;
            }
            return DependencyProperty.UnsetValue;
        }
    }
}
