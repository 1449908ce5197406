/*
 * Logs a valueless event under a fixed event id, tagged with the refresh screen id.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class RefreshEvent : SecondScreenEventLog
    {
        private const string RefreshEventId = "4001";

        public RefreshEvent()
            : base(RefreshEventId, SecondScreenScreenIds.RefreshScreen)
        {    
        }
    }
}
