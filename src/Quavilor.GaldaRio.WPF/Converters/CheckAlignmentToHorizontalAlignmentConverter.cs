/*
 * Maps a CheckAlignment binding value to the WPF HorizontalAlignment on the same side by
 * overriding Convert from ConverterBase.
 */
using Quavilor.GaldaRio.WPF.Controls;
using System;
using System.Globalization;
using System.Windows;

namespace Quavilor.GaldaRio.WPF.Converters
{
    internal class CheckAlignmentToHorizontalAlignmentConverter : ConverterBase
    {
        /// <summary>
        /// Any value other than CheckAlignment.Right, including null or another type, yields Left.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CheckAlignment)
            {
                // The type test above guarantees this unboxing cast succeeds, so a null or
                // non-enum value never reaches it.
                CheckAlignment alignment = (CheckAlignment)value;
                // Constant patterns compare the enum value directly.
                if (alignment is CheckAlignment.Left)
                {
                    return HorizontalAlignment.Left;
                }
                else if (alignment is CheckAlignment.Right)
                {
                    return HorizontalAlignment.Right;
                }
            }
            return HorizontalAlignment.Left;
        }
    }
}
