/*
 * Holds one color choice for the color picker: a display name, a hex string and a corner radius
 * for drawing it. ColorBrush is built from HexValue on each read rather than stored, so changing
 * HexValue changes the brush that is returned next.
 */
using System.Windows;
using System.Windows.Media;
using Quavilor.GaldaRio.WPF.Util;

namespace Quavilor.GaldaRio.WPF.Controls.ColorPickerPrimitives
{
    internal class ColorInfo
    {
        public string Name { get; set; }
        public string HexValue { get; set; }
        public SolidColorBrush ColorBrush { get { return ColorPickerUtil.ConvertHexToSolidColorBrush(HexValue); } }
        public CornerRadius CornerRadius { get; set; }

        public ColorInfo(string name, int talkbackValue, string hexValue)
        {
            Name = GetName(name, talkbackValue);
            HexValue = hexValue;
            CornerRadius = new CornerRadius(0);
        }

        public ColorInfo(string name, int talkbackValue, string hexValue, CornerRadius cornerRadius)
        {
            Name = GetName(name, talkbackValue);
            HexValue = hexValue;
            CornerRadius = cornerRadius;
        }

        /// <summary>
        /// Appends the number only when it is nonzero, so ("Red", 0) gives "Red" and ("Red", 3)
        /// gives "Red, 3".
        /// </summary>
        private string GetName(string name, int talkback)
        {
            if (talkback == 0)
                return name;

            return $"{name}, {talkback}";
        }
    }
}
