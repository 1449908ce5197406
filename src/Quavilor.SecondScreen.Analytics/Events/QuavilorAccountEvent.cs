/*
 * Logs an account state from the settings screen, sending SignIn as "1" and SignOut as "2" from
 * the explicit enum numbers.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class QuavilorAccountEvent : SecondScreenEventLog
    {
        private const string QuavilorAccountEventId = "6001";

        public QuavilorAccountEvent(QuavilorAccountEventValue eventValue)
            : base(QuavilorAccountEventId, SecondScreenScreenIds.SettingsScreen)
        {
            SetEventValue(((int)eventValue).ToString());
        }
    }
}
