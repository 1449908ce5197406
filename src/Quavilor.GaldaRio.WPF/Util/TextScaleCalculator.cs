/*
 * Converts the system text scale factor into an effective scale for a given font size. A fixed
 * fourth-degree polynomial in font size and scale factor is evaluated and divided by the font
 * size, giving a ratio to apply as a transform. The public overload reads the current factor from
 * the UI settings singleton, and the internal one takes the factor as an argument.
 */
using System;

namespace Quavilor.GaldaRio.WPF.Util
{
    public static class TextScaleCalculator
    {
        /// <summary>
        /// 글씨크기와 시스템 글씨 배율 설정에 따른 실제 글씨 배율을 계산하는 함수
        /// </summary>
        /// <param name="fontSize"></param>
        /// <returns></returns>
        public static double CalculateFontScale(double fontSize)
        {
            // The factor is read again on every call, so the result follows the current system
            // setting with no caching.
            var textScaleFactor = UISettingsWrapper.Instance.TextScaleFactor;
            return CalculateFontScale(fontSize, textScaleFactor);
        }

        /// <summary>
        /// 실제 글씨 배율을 계산하는 함수
        /// </summary>
        /// <param name="fontSize"></param>
        /// <param name="textScaleFactor"></param>
        /// <returns></returns>
        internal static double CalculateFontScale(double fontSize, double textScaleFactor)
        {
            // 1.0 means no scaling. It is returned unchanged when the inputs are outside the
            // handled range or when the calculation throws.
            double result = 1.0;
            try
            {
                // A factor of 1 or below never enlarges text, and a zero or negative font size
                // would otherwise be used as the divisor below.
                if (textScaleFactor <= 1 || fontSize <= 0) { return result; }
                var a = -14.67855100250025;
                var b = 1.30382261440042;
                var c = 15.17392416609854;
                var d = -0.00241280356919877;
                var e = -0.3846231021813725;
                var f = -0.12908158497197458;
                var g = -4.205902068544e-05;
                var h = 0.00659979093366045;
                var i = 0.00750766262066665;
                var j = 0.02478951356225176;
                var k = 5.6177172808e-07;
                var l = -4.330545338021e-05;
                var m = -1.416915629711e-05;
                var n = -0.00135897999875431;
                var o = 2.0508800535e-07;

                // Powers are built one step at a time so that each reuses the previous product.
                var fs2 = fontSize * fontSize;
                var ts2 = textScaleFactor * textScaleFactor;
                var fs3 = fs2 * fontSize;
                var ts3 = ts2 * textScaleFactor;
                var fs4 = fs3 * fontSize;
                var ts4 = ts3 * textScaleFactor;

                // The polynomial yields an adjusted size, and dividing by fontSize turns it into a
                // multiplier: for example, if it evaluated to 18 for a fontSize of 12, result
                // would be 1.5.
                result =
                       (a
                       + (b * fontSize)
                       + (c * textScaleFactor)
                       + (d * fs2)
                       + (e * fontSize * textScaleFactor)
                       + (f * ts2)
                       + (g * fs3)
                       + (h * fs2 * textScaleFactor)
                       + (i * fontSize * ts2)
                       + (j * ts3)
                       + (k * fs4)
                       + (l * fs3 * textScaleFactor)
                       + (m * fs2 * ts2)
                       + (n * fontSize * ts3)
                       + (o * ts4)
                   ) / fontSize;
            }
            catch (Exception)
            {}

            return result;
        }
    }
}
