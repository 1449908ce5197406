/*
 * Carries the color selected on a color picker spectrum to handlers. Color is a struct, so
 * SelectedColor holds its own copy.
 */
using System.Windows.Media;

namespace Quavilor.GaldaRio.WPF.EventHandlers
{
    internal class ColorPickerSpectrumColorChangedEventArgs
    {
        public ColorPickerSpectrumColorChangedEventArgs(Color color)
        {
            SelectedColor = color;
        }
        public Color SelectedColor { get; set; }
    }
}
