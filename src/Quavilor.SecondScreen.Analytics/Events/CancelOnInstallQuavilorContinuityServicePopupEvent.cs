/*
 * Logs a valueless event with a fixed event id, tagged with the dialog screen id; the constructor
 * only sets the id and the screen.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class CancelOnInstallQuavilorContinuityServicePopupEvent : SecondScreenEventLog
    {
        private const string CancelOnInstallQuavilorContinuityServicePopupEventId = "8003";

        public CancelOnInstallQuavilorContinuityServicePopupEvent()
            : base(CancelOnInstallQuavilorContinuityServicePopupEventId, SecondScreenScreenIds.DialogScreen)
        {
        }
    }
}
