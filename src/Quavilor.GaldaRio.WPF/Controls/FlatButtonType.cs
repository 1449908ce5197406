/*
 * Flat button variants: default or underline.
 */
namespace Quavilor.GaldaRio.WPF.Controls
{
    public enum FlatButtonType
    {
        Default,
        Underline
    }
}
