/*
 * Internal choice between an opacity slider and a saturation slider.
 */
namespace Quavilor.GaldaRio.WPF.Controls
{
    internal enum ColorPickerSliderTypes
    {
        Opacity,
        Saturation,
    }
}
