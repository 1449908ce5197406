/*
 * Logs a valueless event under a fixed event id, tagged with the connected screen id.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class ProjectPanelEvent : SecondScreenEventLog
    {
        private const string ProjectPanelEventId = "3004";

        public ProjectPanelEvent()
            : base(ProjectPanelEventId, SecondScreenScreenIds.ConnectedScreen)
        {
        }
    }
}
