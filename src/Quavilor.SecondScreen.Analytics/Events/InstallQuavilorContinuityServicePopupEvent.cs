/*
 * Logs a valueless event under a fixed event id and the dialog screen id, with no event value or
 * custom dimension set.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class InstallQuavilorContinuityServicePopupEvent : SecondScreenEventLog
    {
        private const string InstallQuavilorContinuityServicePopupEventId = "8001";

        public InstallQuavilorContinuityServicePopupEvent()
            : base(InstallQuavilorContinuityServicePopupEventId, SecondScreenScreenIds.DialogScreen)
        {
        }
    }
}
