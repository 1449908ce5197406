/*
 * Logs which connection path was used from the connecting screen: Miracast is sent as "0",
 * EasyDiscover as "1" and NearbyDevices as "2".
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class ConnectingDeviceEvent : SecondScreenEventLog
    {
        private const string ConnectingDeviceEventId = "2002";

        public ConnectingDeviceEvent(ConnectingDeviceEventValue eventValue)
            : base(ConnectingDeviceEventId, SecondScreenScreenIds.ConnectingScreen)
        {
            SetEventValue(((int)eventValue).ToString());
        }
    }
}
