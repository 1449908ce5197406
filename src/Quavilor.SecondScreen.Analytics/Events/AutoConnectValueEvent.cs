/*
 * Logs an on/off state tagged with the launch screen id, sending the enum's number as text, so Off
 * becomes "2".
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class AutoConnectValueEvent : SecondScreenEventLog
    {
        private const string AutoConnectValueEventId = "10001";

        public AutoConnectValueEvent(OnOffEventValue eventValue)
            : base(AutoConnectValueEventId, SecondScreenScreenIds.LaunchScreen)
        {
            SetEventValue(((int)eventValue).ToString());
        }
    }
}
