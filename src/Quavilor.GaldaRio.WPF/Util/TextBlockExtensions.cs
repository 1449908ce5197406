/*
 * Measures TextBlock text with FormattedText. IsTrimmed checks whether the block's current text
 * overflows its laid-out size. MeasureWidth and MeasureHeight measure any given text in the
 * block's font and scale the result by a factor computed from the block's font size and the system
 * text scale factor. All three use the block's DPI.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using TextBlock = System.Windows.Controls.TextBlock;

namespace Quavilor.GaldaRio.WPF.Util
{
    internal static class TextBlockExtensions
    {
        public static bool IsTrimmed(this TextBlock textBlock)
        {
            try
            {
                var formattedText = new FormattedText(
                    textBlock.Text,
                    Thread.CurrentThread.CurrentCulture,
                    textBlock.FlowDirection,
                    new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
                    textBlock.FontSize,
                    textBlock.Foreground,
                    VisualTreeHelper.GetDpi(textBlock).PixelsPerDip);

                // Applies the block's own trimming and uses its rendered width as the wrapping
                // limit, so the text is laid out the way the block lays it out.
                formattedText.Trimming = textBlock.TextTrimming;
                formattedText.MaxTextWidth = textBlock.ActualWidth;

                // Overflow means the text is taller than the block or its longest unbreakable run
                // is wider than the block. Rounding to five decimals keeps tiny floating-point
                // differences from counting as trimming.
                return (formattedText.Height > textBlock.ActualHeight) || Math.Round(formattedText.MinWidth, 5) > Math.Round(formattedText.MaxTextWidth, 5);
            }
            catch (Exception)
            {
            }
            // Any exception while measuring is reported as not trimmed.
            return false;
        }

        // Calculate the scaled width of the text in the TextBlock's font
        public static double MeasureWidth(this TextBlock textBlock, string text)
        {
            var textScaleFactor = TextScaleCalculator.CalculateFontScale(textBlock.FontSize, UISettingsWrapper.Instance.TextScaleFactor);
            var typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);

            // Direction and brush are fixed here; only the font, size and DPI come from the block.
            var formattedText = new FormattedText(
                    text,
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    typeface,
                    textBlock.FontSize,
                    Brushes.Black,
                    new NumberSubstitution(),
                    VisualTreeHelper.GetDpi(textBlock).PixelsPerDip
                );

            // Trailing spaces are counted, so "OK " measures wider than "OK".
            return textScaleFactor * formattedText.WidthIncludingTrailingWhitespace;
        }

        /// <summary>
        /// With the default infinite width, text breaks only at explicit line breaks. A finite
        /// width makes it wrap and grow taller.
        /// </summary>
        public static double MeasureHeight(this TextBlock textBlock, string text, double width = double.PositiveInfinity)
        {
            var textScaleFactor = TextScaleCalculator.CalculateFontScale(textBlock.FontSize, UISettingsWrapper.Instance.TextScaleFactor);
            var typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);

            var formattedText = new FormattedText(
                    text,
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    typeface,
                    textBlock.FontSize,
                    Brushes.Black,
                    new NumberSubstitution(),
                    VisualTreeHelper.GetDpi(textBlock).PixelsPerDip)
            {
                MaxTextWidth = width
            };
            return textScaleFactor * formattedText.Height;
        }
    }
}
