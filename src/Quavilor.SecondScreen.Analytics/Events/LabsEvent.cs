/*
 * Logs a valueless event under a fixed event id and the settings screen id.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class LabsEvent : SecondScreenEventLog
    {
        private const string LabsEventId = "6005";

        public LabsEvent()
            : base(LabsEventId, SecondScreenScreenIds.SettingsScreen)
        {
        }
    }
}
