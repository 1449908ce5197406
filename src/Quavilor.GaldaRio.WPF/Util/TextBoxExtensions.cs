/*
 * Estimates a text box width that fits a given number of characters. It measures a run of
 * identical glyphs in the box's own font and enlarges the result by the computed text scale
 * factor.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Media;

namespace Quavilor.GaldaRio.WPF.Util
{
    /// <summary>
    /// TextBox에서 입력하는 데이터 길이에 맞게 텍스트 길이를 변경하기 위한 확장메소드 클래스
    /// </summary>
    internal static class TextBoxExtensions
    {
        public static double MeasureMaxWidth(this TextBox tb, int maxChars, double textScaleFactor)
        {
            // A zero or negative maxChars returns the current Width unchanged, which is NaN when
            // no explicit width was set.
            if (maxChars <= 0) { return tb.Width; }
            var fontScale = TextScaleCalculator.CalculateFontScale(tb.FontSize, textScaleFactor);

            // maxChars 갯수만큼 문자열 생성
            string str = new string('D', maxChars);

            Typeface tf = new Typeface(tb.FontFamily, tb.FontStyle, tb.FontWeight, tb.FontStretch);
            // PixelsPerDip from the element's own DPI makes the measured width match the monitor
            // the box is shown on.
            FormattedText t = new FormattedText(
                str,
                CultureInfo.CurrentCulture,
                tb.FlowDirection,
                tf,
                tb.FontSize,
                Brushes.Black,
                new NumberSubstitution(),
                VisualTreeHelper.GetDpi(tb).PixelsPerDip
            );


            // Example: a measured run of 100.0 pixels with a font scale of 1.2 gives
            // Math.Ceiling(120.0) = 120, and rounding up means a fractional width never makes the
            // box narrower than the text.
            return Math.Ceiling(fontScale * t.Width);
        }

    }
}
