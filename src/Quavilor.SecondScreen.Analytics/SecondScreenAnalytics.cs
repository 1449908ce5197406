/*
 * Sends analytics events through the QuavilorAnalytics SDK, using static state shared by every
 * caller. Initialze and each background send store the SDK's response status in CurrentStatus, and
 * Log forwards events only while that status equals Success, so Initialze must run first.
 */
using Quavilor.SecondScreen.Analytics.Events;
using QuavilorAnalyticsCommon.Domain.Base;
using QuavilorAnalyticsCommon.Domain.Entities;
using QuavilorAnalyticsSDK;
using System;
using System.Threading.Tasks;

namespace Quavilor.SecondScreen.Analytics
{
    public class SecondScreenAnalytics
    {
        private const string SecondScreenTrackingId = "YOUR_TRACKING_ID";
        private const string SecondScreenProductId = "YOUR_PRODUCT_ID";

        public static FailedToConnectStatusEventValue FailedToConnectStatus { get; set; }
        public static DisconnectedEventValue DisconnectStatus { get; set; }

        private static Task logTask;

        /// <summary>
        /// This starts as a non-success code, so nothing is sent until Initialze gets a Success
        /// response.
        /// </summary>
        internal static SAStatusCodes CurrentStatus = SAStatusCodes.TryCatchException;

        public static void Initialze()
        {
            Diagnostics.Log.Write("(+)");
            // Once initialized, repeated calls return at once; after a failure, calling again
            // retries.
            if (CurrentStatus == SAStatusCodes.Success)
            {
                return;
            }
            var response = QuavilorAnalytics.Initialize(new QuavilorAnalyticsConfig(SecondScreenTrackingId,
                SecondScreenProductId));
            Diagnostics.Log.Write($"Status = {CurrentStatus = response.Status}, Message = {response.Message}");
        }

        public static void Log(SecondScreenEventLog secondScreenEventLog)
        {
            Diagnostics.Log.Write("(+)");
            if (secondScreenEventLog == null)
            {
                throw new ArgumentNullException(nameof(secondScreenEventLog));
            }
            // Events are dropped silently while the status is not Success; only a null event
            // throws.
            if (!IsSasmungAnalyticsAvailable())
            {
                return;
            }
            SendLog(secondScreenEventLog);
        }

        private static bool IsSasmungAnalyticsAvailable()
        {
            Diagnostics.Log.Write("CurrentStatus = " + CurrentStatus);
            return CurrentStatus == SAStatusCodes.Success;
        }

        private static void SendLog(EventLog eventLog)
        {
            Diagnostics.Log.Write("(+)");
            // Waits up to half a second for the previous send; if that send is still running, a
            // new send starts anyway and logTask keeps only the newest.
            if (logTask?.IsCompleted == false)
            {
                Diagnostics.Log.Write("Wait complete");
                logTask.Wait(TimeSpan.FromSeconds(0.5));
            }
            logTask = Task.Run(async () =>
            {
                Diagnostics.Log.Write("EventName = " + eventLog.EventId + ", ScreenName = " + eventLog.ScreenName + ", EventValue = " + eventLog.EventValue);
                var response = await QuavilorAnalytics.Instance.LogAsync(eventLog);
                // A non-success response here makes later Log calls return early until Initialze
                // succeeds.
                Diagnostics.Log.Write($"EventName = {eventLog.EventId}, Status = {CurrentStatus = response.Status}, Message = {response.Message}");
            });
        }
    }
}
