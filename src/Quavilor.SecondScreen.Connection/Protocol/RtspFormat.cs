/*
 * Builds and splits the text pieces of a message. A header joins method and version with a space,
 * while Content-Length and body lines join key and value with a colon.
 */
namespace Quavilor.SecondScreen.Connection.Protocol
{
    public sealed class RtspFormat
    {
        private const string ContentLengthKey = "Content-Length";
        private const char HeaderSeparator = ' ';
        private const char ContentSeparator = ':';
        private const char BodySeparator = ':';

        public static string GetHeader(string method, string version)
        {
            return method + HeaderSeparator + version;
        }

        public static string GetContentLength(int length)
        {
            return ContentLengthKey + ContentSeparator + length.ToString();
        }

        public static string GetBody(string key, string value)
        {
            return key + BodySeparator + value;
        }

        /// <summary>
        /// Each split cuts at most once, at the first separator, so GetBody("Device-Name", "a:b")
        /// splits back into "Device-Name" and "a:b". Input without the separator gives a
        /// one-element array, which callers must check.
        /// </summary>
        public static string[] SplitHeader(string header)
        {
            return header.Split(new char[] { HeaderSeparator }, 2);
        }

        public static string[] SplitContentLength(string contentLength)
        {
            return contentLength.Split(new char[] { ContentSeparator }, 2);
        }

        public static string[] SplitBody(string body)
        {
            return body.Split(new char[] { BodySeparator }, 2);
        }
    }
}
