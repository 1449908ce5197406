/*
 * Logs what opened a popup, tagged with the dialog screen id; the enum number is sent as text, so
 * Unknown is "0", FirstLaunched "1" and AutoConnect "2".
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class EntryPointOfInstallQuavilorContinuityServicePopupEvent : SecondScreenEventLog
    {
        private const string EntryPointOfInstallQuavilorContinuityServicePopupEventId = "8002";

        public EntryPointOfInstallQuavilorContinuityServicePopupEvent(EntryPointOfInstallQuavilorContinuityServicePopupEventValue eventValue)
            : base(EntryPointOfInstallQuavilorContinuityServicePopupEventId, SecondScreenScreenIds.DialogScreen)
        {
            SetEventValue(((int)eventValue).ToString());
        }
    }
}
