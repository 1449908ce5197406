/*
 * Logs a valueless event under a fixed event id, tagged with the connected screen id.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class CastPanelEvent : SecondScreenEventLog
    {
        private const string CastPanelEventId = "3003";

        public CastPanelEvent()
            : base(CastPanelEventId, SecondScreenScreenIds.ConnectedScreen)
        {
        }
    }
}
