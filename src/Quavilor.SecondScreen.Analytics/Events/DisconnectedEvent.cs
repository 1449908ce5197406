/*
 * Logs a disconnect reason from the connected screen, sending the explicit enum number as text, so
 * PowerSettingTimeout becomes "2".
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class DisconnectedEvent : SecondScreenEventLog
    {
        private const string DisconnectStatusEventId = "10004";       

        public DisconnectedEvent(DisconnectedEventValue value)
            : base(DisconnectStatusEventId, SecondScreenScreenIds.ConnectedScreen)
        {
            SetEventValue(((int)value).ToString());
        }
    }
}
