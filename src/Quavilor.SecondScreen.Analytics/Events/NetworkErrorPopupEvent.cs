/*
 * Logs a valueless event with a fixed event id and the dialog screen id; this class is not sealed.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public class NetworkErrorPopupEvent : SecondScreenEventLog
    {
        private const string NetworkErrorPopupEventId = "8008";

        public NetworkErrorPopupEvent()
            : base(NetworkErrorPopupEventId, SecondScreenScreenIds.DialogScreen)
        {
        }
    }
}
