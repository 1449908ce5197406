/*
 * Handler signature for pointer state changes over the MaxButton.
 */
namespace Quavilor.GaldaRio.WPF.EventHandlers
{
    internal delegate void PointerInMaxButtonChangedEventHandler(object sender, PointerInMaxButtonChangedEventArgs e);
}
