/*
 * Empty payload for Disconnected; the event itself is the only information.
 */
namespace Quavilor.SecondScreen.Connection
{
    public sealed class DisconnectedEventArgs
    {
    }
}
