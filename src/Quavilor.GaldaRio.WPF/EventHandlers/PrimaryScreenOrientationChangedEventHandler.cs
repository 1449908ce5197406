/*
 * Handler signature for primary screen orientation change notifications.
 */
namespace Quavilor.GaldaRio.WPF.EventHandlers
{
    internal delegate void PrimaryScreenOrientationChangedEventHandler(object sender, PrimaryScreenOrientationChangedEventArgs e);
}
