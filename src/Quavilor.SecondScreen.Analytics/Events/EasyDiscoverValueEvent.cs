/*
 * Logs an on/off state tagged with the launch screen id, sending On as "1" and Off as "2".
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class EasyDiscoverValueEvent : SecondScreenEventLog
    {
        private const string EasyDiscoverValueEventId = "10002";

        public EasyDiscoverValueEvent(OnOffEventValue eventValue)
            : base(EasyDiscoverValueEventId, SecondScreenScreenIds.LaunchScreen)
        {
            SetEventValue(((int)eventValue).ToString());
        }
    }
}
