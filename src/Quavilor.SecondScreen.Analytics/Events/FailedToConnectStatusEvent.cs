/*
 * Logs a connection failure reason from the connecting screen using implicit enum numbers, so
 * McfFailed is sent as "0" and WiFiDirectPairingFailed as "6".
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class FailedToConnectStatusEvent : SecondScreenEventLog
    {
        private const string FailedToConnectStatusEventId = "10003";

        public FailedToConnectStatusEvent(FailedToConnectStatusEventValue value)
            : base(FailedToConnectStatusEventId, SecondScreenScreenIds.ConnectingScreen)
        {
            SetEventValue(((int)value).ToString());
        }
    }
}
