/*
 * Logs a device count from the connecting screen, clamped to the range 0 to 4 before it is sent as
 * text.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class AvailableDeviceNumberEvent : SecondScreenEventLog
    {
        private const int MaxAvailableDeviceNumber = 4;

        private const string AvailableDeviceNumberEventId = "2001";

        public AvailableDeviceNumberEvent(int availableDeviceNumber)
            : base(AvailableDeviceNumberEventId, SecondScreenScreenIds.ConnectingScreen)
        {
            // Clamping bounds the reported value: for example, 7 is sent as "4" and -3 is sent as
            // "0".
            if (availableDeviceNumber > MaxAvailableDeviceNumber)
            {
                availableDeviceNumber = MaxAvailableDeviceNumber;
            }
            if (availableDeviceNumber < 0)
            {
                availableDeviceNumber = 0;
            }
            SetEventValue(availableDeviceNumber.ToString());
        }
    }
}
