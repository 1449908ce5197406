/*
 * Handler signature for command bar button status change notifications.
 */
namespace Quavilor.GaldaRio.WPF.EventHandlers
{
    internal delegate void CommandBarButtonStatusChangedEventHandler(object sender, CommandBarButtonStatusChangedEventArgs args);
}
