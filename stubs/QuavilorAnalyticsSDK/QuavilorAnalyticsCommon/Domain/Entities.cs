// Stand-in for the analytics SDK's QuavilorAnalyticsCommon.Domain.Entities types: an event
// (id, screen name, value and custom dimensions) and its custom dimensions.
using System.Collections.Generic;
using System.Linq;

namespace QuavilorAnalyticsCommon.Domain.Entities
{
    /// <summary>
    /// One event as the client sends it.
    /// </summary>
    public class EventLog
    {
        public string EventId { get; private set; }

        public string ScreenName { get; private set; }

        public string EventValue { get; private set; }

        internal CustomDimension CustomDimension { get; private set; }

        public void SetEventId(string eventId)
        {
            EventId = eventId;
        }

        public void SetScreenName(string screenName)
        {
            ScreenName = screenName;
        }

        public void SetEventValue(string eventValue)
        {
            EventValue = eventValue;
        }

        public void SetCustomDimension(CustomDimension customDimension)
        {
            CustomDimension = customDimension;
        }
    }

    /// <summary>
    /// Key/value pairs sent with an event, in the order they were added.
    /// </summary>
    public class CustomDimension
    {
        private readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();

        public CustomDimension AddEntry(string key, string value)
        {
            entries.Add(new KeyValuePair<string, string>(key, value));
            return this;
        }

        /// <summary>
        /// The pairs as key=value, joined by ';'.
        /// </summary>
        public override string ToString()
        {
            return string.Join(";", entries.Select(entry => entry.Key + "=" + entry.Value));
        }
    }
}
