/*
 * Checks Log: Write's line names the calling class and member, read back through a
 * TextWriterTraceListener, and MaskString hides most of a value but keeps enough to tell two
 * values apart.
 */
using System.Diagnostics;
using System.IO;
using Quavilor.SecondScreen.Diagnostics;
using Xunit;

namespace Quavilor.SecondScreen.Tests.Common
{
    public class LogTests
    {
        [Fact]
        public void LineCarriesTheCallingClassAndMember()
        {
            var writer = new StringWriter();
            var listener = new TextWriterTraceListener(writer);
            // Trace.Listeners is process-wide, so the listener is removed in finally to keep later
            // output out of this writer.
            Trace.Listeners.Add(listener);
            try
            {
                Log.Write("(+)");
                // Flush pushes the buffered line into the StringWriter before it is read.
                listener.Flush();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            Assert.Contains("[LogTests.LineCarriesTheCallingClassAndMember] (+)", writer.ToString());
        }

        [Fact]
        public void MaskHidesMostButTellsTwoApart()
        {
            // For this 17-character value, the first two and last two characters are kept and the
            // 13 between become stars; a 3-character value is masked entirely, and null gives the
            // text "null".
            Assert.Equal("AA*************FF", Log.MaskString("AA:BB:CC:DD:EE:FF"));
            Assert.NotEqual(Log.MaskString("AA:BB:CC:DD:EE:FF"), Log.MaskString("AA:BB:CC:DD:EE:F0"));
            Assert.Equal("***", Log.MaskString("Tab"));
            Assert.Equal("null", Log.MaskString(null));
        }
    }
}
