/*
 * Logs an on/off choice tagged with the settings screen id, sending the enum number as text, such
 * as "1" for On.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class EasyDiscoveryEvent : SecondScreenEventLog
    {
        private const string EasyDiscoveryEventId = "6004";

        public EasyDiscoveryEvent(OnOffEventValue eventValue)
            : base(EasyDiscoveryEventId, SecondScreenScreenIds.SettingsScreen)
        {
            SetEventValue(((int)eventValue).ToString());
        }
    }
}
