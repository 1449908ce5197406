/*
 * Handler signature carrying the colour selected on a colour picker spectrum.
 */
using System.Windows.Media;

namespace Quavilor.GaldaRio.WPF.EventHandlers
{
    internal delegate void ColorPickerSpectrumColorChangedEventHandler(object sender, Color selectedColor);
}
