/*
 * Handler signature for tablet mode change notifications.
 */
namespace Quavilor.GaldaRio.WPF.EventHandlers
{
    internal delegate void TabletModeChangedEventHandler(object sender, TabletModeChangedEventArgs e);
}
