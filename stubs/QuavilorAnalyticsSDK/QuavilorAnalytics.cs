// Stand-in for the analytics SDK's client, QuavilorAnalyticsSDK.QuavilorAnalytics, and its
// QuavilorAnalyticsConfig. No analytics service is reached: Initialize accepts any non-empty
// tracking id and product id, and LogAsync appends each event as one line to a local file.
// The file is named by the environment variable QUAVILOR_ANALYTICS_EVENT_LOG_FILE; when it is
// unset or empty, QuavilorAnalyticsEvents.log in the temp folder is used. A line holds, separated
// by tabs: the event id, the screen name, the event value and the custom dimensions as
// key=value pairs joined by ';'.
using QuavilorAnalyticsCommon.Domain.Base;
using QuavilorAnalyticsCommon.Domain.Entities;
using System;
using System.IO;
using System.Threading.Tasks;

namespace QuavilorAnalyticsSDK
{
    /// <summary>
    /// The ids the client is set up with.
    /// </summary>
    public sealed class QuavilorAnalyticsConfig
    {
        public QuavilorAnalyticsConfig(string trackingId, string productId)
        {
            TrackingId = trackingId;
            ProductId = productId;
        }

        internal string TrackingId { get; private set; }

        internal string ProductId { get; private set; }
    }

    /// <summary>
    /// The analytics client: set up once with Initialize, then events go out through Instance.
    /// </summary>
    public sealed class QuavilorAnalytics
    {
        private const string EventLogFileVariable = "QUAVILOR_ANALYTICS_EVENT_LOG_FILE";

        private const string DefaultEventLogFileName = "QuavilorAnalyticsEvents.log";

        private readonly object fileLock = new object();

        public static QuavilorAnalytics Instance { get; } = new QuavilorAnalytics();

        /// <summary>
        /// Answers Success for a non-empty tracking id and product id, InvalidArgument otherwise.
        /// </summary>
        public static SAResponse Initialize(QuavilorAnalyticsConfig config)
        {
            if (string.IsNullOrEmpty(config?.TrackingId) || string.IsNullOrEmpty(config.ProductId))
            {
                return new SAResponse(SAStatusCodes.InvalidArgument, "A tracking id and a product id are required");
            }
            return new SAResponse(SAStatusCodes.Success, "Initialized");
        }

        /// <summary>
        /// Appends the event as one line to the event log file; answers TryCatchException with the
        /// error's message when the line cannot be written.
        /// </summary>
        public Task<SAResponse> LogAsync(EventLog eventLog)
        {
            string path = Environment.GetEnvironmentVariable(EventLogFileVariable);
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Path.GetTempPath(), DefaultEventLogFileName);
            }
            try
            {
                string line = string.Join("\t", eventLog.EventId, eventLog.ScreenName, eventLog.EventValue, eventLog.CustomDimension);
                lock (fileLock)
                {
                    File.AppendAllText(path, line + Environment.NewLine);
                }
                return Task.FromResult(new SAResponse(SAStatusCodes.Success, "Logged"));
            }
            catch (Exception e)
            {
                return Task.FromResult(new SAResponse(SAStatusCodes.TryCatchException, e.Message));
            }
        }
    }
}
