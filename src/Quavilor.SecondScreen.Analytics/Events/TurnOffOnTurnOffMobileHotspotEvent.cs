/*
 * Logs a valueless event under a fixed event id, tagged with the dialog screen id shared by the
 * hotspot popup events.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class TurnOffOnTurnOffMobileHotspotEvent : SecondScreenEventLog
    {
        private const string TurnOffOnTurnOffMobileHotspotEventId = "8007";

        public TurnOffOnTurnOffMobileHotspotEvent()
            : base(TurnOffOnTurnOffMobileHotspotEventId, SecondScreenScreenIds.DialogScreen)
        {
        }
    }
}
