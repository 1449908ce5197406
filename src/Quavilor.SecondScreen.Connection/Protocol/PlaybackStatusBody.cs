/*
 * Holds a PlaybackStatus under the Playback-Status key. It has no ToString override, so
 * object.ToString applies to it.
 */
namespace Quavilor.SecondScreen.Connection.Protocol
{
    public class PlaybackStatusBody : IRtspBody
    {
        public const string PlaybackStatusKey = "Playback-Status";

        public PlaybackStatus Status { get; private set; }

        public PlaybackStatusBody(PlaybackStatus status)
        {
            Status = status;
        }
    }
}
