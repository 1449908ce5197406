/*
 * Logs a valueless event under a fixed event id, tagged with the dialog screen id used by popup
 * events.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class TurnOffHotspotPopupEvent : SecondScreenEventLog
    {
        private const string TurnOffHotspotPopupEventId = "8005";

        public TurnOffHotspotPopupEvent()
            : base(TurnOffHotspotPopupEventId, SecondScreenScreenIds.DialogScreen)
        {
        }
    }
}
