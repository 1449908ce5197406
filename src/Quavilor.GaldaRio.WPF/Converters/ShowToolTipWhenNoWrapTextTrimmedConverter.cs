using Quavilor.GaldaRio.WPF.Controls;
using Quavilor.GaldaRio.WPF.Util;
using System;

namespace Quavilor.GaldaRio.WPF.Converters
{
    /// <summary>
    /// Converting a NoWrapTextTrimmed value to a tooltip text value
    /// </summary>
    internal class ShowToolTipWhenNoWrapTextTrimmedConverter : MultiValueConverterBase
    {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TextBlock targetTextBlock;
            double width;
            // Expects values[0] to be the TextBlock and values[1] its available width. values[1]
            // must not be null, or ToString throws before TryParse runs.
            if ((values.Length >= 2) && (((targetTextBlock = values[0] as TextBlock) != null) && double.TryParse(values[1].ToString(), out width)))
            {
                // If the text is not trimmed, a tooltip with the text should not be displayed.
                if (width >= targetTextBlock.MeasureWidth(targetTextBlock.Text) + targetTextBlock.Padding.Left + targetTextBlock.Padding.Right)
                {
                    // The text fits within the width, padding included, so an empty string
                    // suppresses the tooltip.
                    return string.Empty;
                }

                return targetTextBlock.Text;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
