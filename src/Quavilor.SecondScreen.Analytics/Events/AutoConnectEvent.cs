/*
 * Logs an on/off choice under a fixed settings-screen event id, sending On as "1" and Off as "2".
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class AutoConnectEvent : SecondScreenEventLog
    {
        private const string AutoConnectEventId = "6002";

        public AutoConnectEvent(OnOffEventValue eventValue)
            : base(AutoConnectEventId, SecondScreenScreenIds.SettingsScreen)
        {
            SetEventValue(((int)eventValue).ToString());
        }
    }
}
