/*
 * Logs a valueless event under a fixed event id, tagged with the dialog screen id that other popup
 * events share.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class CancelOnTurnOffMobileHotspotEvent : SecondScreenEventLog
    {
        private const string CancelOnTurnOffMobileHotspotEventId = "8006";

        public CancelOnTurnOffMobileHotspotEvent()
            : base(CancelOnTurnOffMobileHotspotEventId, SecondScreenScreenIds.DialogScreen)
        {
        }
    }
}
