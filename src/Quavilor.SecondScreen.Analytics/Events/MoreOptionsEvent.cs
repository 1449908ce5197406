/*
 * Logs a valueless event under a fixed event id; the caller chooses which screen id it carries.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class MoreOptionsEvent : SecondScreenEventLog
    {
        private const string MoreOptionsEventId = "1002";

        public MoreOptionsEvent(string screenId)
            : base(MoreOptionsEventId, screenId)
        {
        }
    }
}
