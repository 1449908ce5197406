/*
 * Logs a valueless event under a fixed event id, tagged with the dialog screen id like the other
 * install popup events.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class GoToStoreOnInstallQuavilorContinuityServicePopupEvent : SecondScreenEventLog
    {
        private const string GoToStoreOnInstallQuavilorContinuityServicePopupEventId = "8004";

        public GoToStoreOnInstallQuavilorContinuityServicePopupEvent()
            : base(GoToStoreOnInstallQuavilorContinuityServicePopupEventId, SecondScreenScreenIds.DialogScreen)
        {
        }
    }
}
