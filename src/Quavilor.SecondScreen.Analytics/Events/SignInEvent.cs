/*
 * Logs a valueless event under a fixed event id, tagged with the onboarding screen id.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class SignInEvent : SecondScreenEventLog
    {
        private const string SignInEventId = "5002";

        public SignInEvent()
            : base(SignInEventId, SecondScreenScreenIds.OnboardingScreen)
        {
        }
    }
}
