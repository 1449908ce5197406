/*
 * Logs a valueless analytics event under a fixed event id, tagged with the settings screen id.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class AboutSecondScreenEvent : SecondScreenEventLog
    {
        private const string AboutSecondScreenEventId = "6003";

        public AboutSecondScreenEvent()
            : base(AboutSecondScreenEventId, SecondScreenScreenIds.SettingsScreen)
        {
        }
    }
}
