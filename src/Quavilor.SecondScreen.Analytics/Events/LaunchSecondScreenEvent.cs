/*
 * Logs a valueless event under a fixed event id, tagged with the launch screen id.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class LaunchSecondScreenEvent : SecondScreenEventLog
    {
        private const string LaunchSecondScreenEventId = "1000";

        public LaunchSecondScreenEvent()
            : base(LaunchSecondScreenEventId, SecondScreenScreenIds.LaunchScreen)
        {
        }
    }
}
