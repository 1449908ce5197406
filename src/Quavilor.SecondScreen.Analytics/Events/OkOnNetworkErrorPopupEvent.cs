/*
 * Logs a valueless event with a fixed event id, tagged with the dialog screen id used by popup
 * events.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class OkOnNetworkErrorPopupEvent : SecondScreenEventLog
    {
        private const string OkOnNetworkErrorPopupEventId = "8009";

        public OkOnNetworkErrorPopupEvent()
            : base(OkOnNetworkErrorPopupEventId, SecondScreenScreenIds.DialogScreen)
        {
        }
    }
}
