/*
 * Handler signature for command bar more-options change notifications.
 */
namespace Quavilor.GaldaRio.WPF.EventHandlers
{
    internal delegate void CommandBarMoreOptionsChangedEventHandler(object sender, CommandBarMoreOptionsChangedEventArgs args);
}
