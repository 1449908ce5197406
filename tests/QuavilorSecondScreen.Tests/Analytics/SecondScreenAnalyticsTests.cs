/*
 * Tests SecondScreenAnalytics by pointing its event log at a file in a fresh temp folder through
 * an environment variable, then reading back the tab-separated lines that logged events produce.
 * The constructor sets the variable, and Dispose puts the earlier value back and deletes the
 * folder. SecondScreenAnalytics keeps its state from one test to the next, so tests that need it
 * uninitialized first drive it there through a failing send. Results are awaited by polling the
 * file or CurrentStatus for up to five seconds, not read straight after Log.
 */
using Quavilor.SecondScreen.Analytics;
using Quavilor.SecondScreen.Analytics.Events;
using QuavilorAnalyticsCommon.Domain.Base;
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Quavilor.SecondScreen.Tests.Analytics
{
    public sealed class SecondScreenAnalyticsTests : IDisposable
    {
        private const string EventLogFileVariable = "QUAVILOR_ANALYTICS_EVENT_LOG_FILE";

        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Field initializers run before the constructor body, so this captures the value from
        /// before the test overwrote it.
        /// </summary>
        private readonly string previousEventLogFile = Environment.GetEnvironmentVariable(EventLogFileVariable);

        /// <summary>
        /// A random folder per test instance keeps each test's log file apart.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        private readonly string eventLogFile;

        private readonly string unwritableEventLogFile;

        public SecondScreenAnalyticsTests()
        {
            Directory.CreateDirectory(folder);
            eventLogFile = Path.Combine(folder, "events.log");
            // The folder "missing" is never created, so writing to this path fails, and the tests
            // use that to make a send fail.
            unwritableEventLogFile = Path.Combine(folder, "missing", "events.log");
            Environment.SetEnvironmentVariable(EventLogFileVariable, eventLogFile);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(EventLogFileVariable, previousEventLogFile);
            // The recursive delete removes events.log along with the folder.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void LogSendsEventsOnlyAfterInitialze()
        {
            // An earlier test may have left the class initialized, so it is reset first; the Log
            // that follows must then write nothing.
            ResetToUninitialized();
            SecondScreenAnalytics.Log(new ConnectedEvent(ConnectedEventValue.Usb));
            Assert.False(File.Exists(eventLogFile));

            SecondScreenAnalytics.Initialze();
            SecondScreenAnalytics.Log(new ConnectedEvent(ConnectedEventValue.Usb));
            // Waiting for the first line before logging again fixes the order of lines in the
            // file. Each line is id, name, value and detail; for a USB connection that is "1" and
            // "det=1", and RefreshEvent leaves value and detail empty, hence the two trailing
            // tabs.
            WaitForLines(1);
            SecondScreenAnalytics.Log(new RefreshEvent());

            Assert.Equal(new[] { "10005\tSecondScreen_003\t1\tdet=1", "4001\tSecondScreen_004\t\t" }, WaitForLines(2));
        }

        [Fact]
        public void LogOfNullThrowsBeforeAndAfterInitialze()
        {
            ResetToUninitialized();
            Assert.Throws<ArgumentNullException>(() => SecondScreenAnalytics.Log(null));

            SecondScreenAnalytics.Initialze();
            Assert.Throws<ArgumentNullException>(() => SecondScreenAnalytics.Log(null));
        }

        [Fact]
        public void AvailableDeviceNumberIsSentClampedToZeroToFour()
        {
            SecondScreenAnalytics.Initialze();
            // Each value is waited for before the next is logged, so the order is fixed: 7 goes
            // out as 4, -1 as 0, and 3 unchanged.
            SecondScreenAnalytics.Log(new AvailableDeviceNumberEvent(7));
            WaitForLines(1);
            SecondScreenAnalytics.Log(new AvailableDeviceNumberEvent(-1));
            WaitForLines(2);
            SecondScreenAnalytics.Log(new AvailableDeviceNumberEvent(3));

            Assert.Equal(new[]
            {
                "2001\tSecondScreen_002\t4\tdet=4",
                "2001\tSecondScreen_002\t0\tdet=0",
                "2001\tSecondScreen_002\t3\tdet=3"
            }, WaitForLines(3));
        }

        [Fact]
        public void FailedSendStopsLoggingUntilInitialzeSucceedsAgain()
        {
            SecondScreenAnalytics.Initialze();
            SecondScreenAnalytics.Log(new SkipEvent());
            WaitForLines(1);

            // Swapping the path mid-session makes the next send fail, which moves CurrentStatus to
            // TryCatchException.
            Environment.SetEnvironmentVariable(EventLogFileVariable, unwritableEventLogFile);
            SecondScreenAnalytics.Log(new SignInEvent());
            Assert.True(SpinWait.SpinUntil(() => SecondScreenAnalytics.CurrentStatus == SAStatusCodes.TryCatchException, Timeout));

            Environment.SetEnvironmentVariable(EventLogFileVariable, eventLogFile);
            // Even with the path writable again, nothing is written until Initialze runs, so the
            // file still holds only the SkipEvent line.
            SecondScreenAnalytics.Log(new LabsEvent());
            Assert.Single(ReadLines());

            // After this second Initialze, logging resumes, and the file reads the earlier
            // SkipEvent line followed by the CastPanelEvent line.
            SecondScreenAnalytics.Initialze();
            SecondScreenAnalytics.Log(new CastPanelEvent());
            Assert.Equal(new[] { "5001\tSecondScreen_005\t\t", "3003\tSecondScreen_003\t\t" }, WaitForLines(2));
        }

        /// <summary>
        /// Brings SecondScreenAnalytics back to its state before Initialze, through a send that fails.
        /// </summary>
        private void ResetToUninitialized()
        {
            // Initialze comes first because a Log before it never reaches the file, and so could
            // not fail.
            SecondScreenAnalytics.Initialze();
            Environment.SetEnvironmentVariable(EventLogFileVariable, unwritableEventLogFile);
            SecondScreenAnalytics.Log(new RefreshEvent());
            // Any status other than Success means the failed send has been handled, so the path
            // can be restored.
            Assert.True(SpinWait.SpinUntil(() => SecondScreenAnalytics.CurrentStatus != SAStatusCodes.Success, Timeout));
            Environment.SetEnvironmentVariable(EventLogFileVariable, eventLogFile);
        }

        private string[] WaitForLines(int count)
        {
            string[] lines = new string[0];
            // The lambda keeps the last read in lines, so the caller gets what met the count; on
            // timeout the assert fails.
            Assert.True(SpinWait.SpinUntil(() => (lines = ReadLines()).Length >= count, Timeout));
            return lines;
        }

        private string[] ReadLines()
        {
            if (!File.Exists(eventLogFile))
            {
                return new string[0];
            }
            // FileShare.ReadWrite lets the open succeed while another handle has the file open for
            // writing.
            using (var reader = new StreamReader(new FileStream(eventLogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                // RemoveEmptyEntries drops the empty piece after the final newline, so the array
                // holds only whole lines.
                return reader.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
    }
}
