/*
 * Logs a valueless event under a fixed event id; the caller supplies the screen id.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class SettingsEvent : SecondScreenEventLog
    {
        private const string SettingsEventId = "3002";

        public SettingsEvent(string screenId)
            : base(SettingsEventId, screenId)
        {
        }
    }
}
