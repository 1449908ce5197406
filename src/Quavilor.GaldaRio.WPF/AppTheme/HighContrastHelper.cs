/*
 * Reads the high-contrast state and whether the window background colour is light. Both methods
 * swallow exceptions and fall back to fixed answers.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace Quavilor.GaldaRio.WPF.AppTheme
{
    public class HighContrastHelper
    {
        public static bool IsHighContrast()
        {
            bool isHighContrast = false;

            try
            {
                isHighContrast = SystemParameters.HighContrast;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.StackTrace);
            }

            return isHighContrast;
        }

        public static bool IsHighContrastLightBackground()
        {
            try
            {
                int r = SystemColors.WindowColor.R;
                int g = SystemColors.WindowColor.G;
                int b = SystemColors.WindowColor.B;

                // Weighted brightness of the window colour on a 0 to 255 scale. White gives 255
                // and counts as light; black gives 0 and counts as dark.
                if (Math.Sqrt(0.299 * (r * r) + 0.587 * (g * g) + 0.114 * (b * b)) > 127.5)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.StackTrace);
            }

            // Reached only after an exception, and then assumes a light background.
            return true;
        }
    }
}
