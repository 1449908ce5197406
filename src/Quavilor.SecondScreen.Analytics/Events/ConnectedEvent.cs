/*
 * Logs a connection type from the connected screen, sending WiFiDirect as "0" and Usb as "1".
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class ConnectedEvent : SecondScreenEventLog
    {
        private const string ConnectedEventId = "10005";
     
        public ConnectedEvent(ConnectedEventValue value)
            : base(ConnectedEventId, SecondScreenScreenIds.ConnectedScreen)
        {
            SetEventValue(((int)value).ToString());
        }
    }
}
