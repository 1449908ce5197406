/*
 * Logs a valueless event with a fixed event id and the onboarding screen id.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class SkipEvent : SecondScreenEventLog
    {
        private const string SkipEventId = "5001";

        public SkipEvent()
            : base(SkipEventId, SecondScreenScreenIds.OnboardingScreen)
        {
        }
    }
}
