/*
 * Logs a valueless event under a fixed event id, tagged with the connected screen id.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class DisplaySettingsEvent : SecondScreenEventLog
    {
        private const string DisplaySettingsEventId = "3005";

        public DisplaySettingsEvent()
            : base(DisplaySettingsEventId, SecondScreenScreenIds.ConnectedScreen)
        {
        }
    }
}
