/*
 * Internal visual states: none, hover, pressed or disabled.
 */
namespace Quavilor.GaldaRio.WPF.Controls
{
    internal enum ControlStatusTypes
    {
        None,
        Hover,
        Pressed,
        Disabled
    }
}
