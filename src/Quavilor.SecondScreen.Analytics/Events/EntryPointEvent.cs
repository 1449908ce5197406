/*
 * Logs how the app was entered, tagged with the launch screen id; the implicit enum numbers 0 to 2
 * are sent as text.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    public sealed class EntryPointEvent : SecondScreenEventLog
    {
        private const string EntryPointEventId = "1001";

        public EntryPointEvent(EntryPointEventValue valueType)
            : base(EntryPointEventId, SecondScreenScreenIds.LaunchScreen)
        {
            SetEventValue(((int)valueType).ToString());
        }
    }
}
