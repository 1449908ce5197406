/*
 * Logs a valueless event with a fixed event id, tagged with the connected screen id.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class DisconnectEvent : SecondScreenEventLog
    {
        private const string DisconnectEventId = "3001";

        public DisconnectEvent()
            : base(DisconnectEventId, SecondScreenScreenIds.ConnectedScreen)
        {
        }
    }
}
