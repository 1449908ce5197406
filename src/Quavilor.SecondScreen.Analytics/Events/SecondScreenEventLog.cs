/*
 * Base for the event classes here, which sets the event id and screen name at construction.
 */
using QuavilorAnalyticsCommon.Domain.Entities;

namespace Quavilor.SecondScreen.Analytics.Events
{
    public class SecondScreenEventLog : EventLog
    {
        public const string DefaultCustomDimensionKey = "det";

        public SecondScreenEventLog(string eventId, string screenId)
        {
            SetEventId(eventId);
            SetScreenName(screenId);
        }

        /// <summary>
        /// This is not an override: it sets the base event value, then stores the same text under
        /// DefaultCustomDimensionKey.
        /// </summary>
        public void SetEventValue(string eventValue)
        {
            base.SetEventValue(eventValue);
            SetCustomDimension(new CustomDimension().AddEntry(DefaultCustomDimensionKey, eventValue));
        }
    }
}
