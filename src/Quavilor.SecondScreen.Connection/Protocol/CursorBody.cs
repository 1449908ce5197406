/*
 * Wraps a cursor string as a "Cursor:value" body line. The string is written unchanged, and a null
 * cursor leaves the value empty.
 */
namespace Quavilor.SecondScreen.Connection.Protocol
{
    public sealed class CursorBody : IRtspBody
    {
        public const string CursorKey = "Cursor";

        public string Cursor { get; private set; }

        public CursorBody(string cursor)
        {
            Cursor = cursor;
        }

        public override string ToString()
        {
            return RtspFormat.GetBody(CursorKey, Cursor);
        }
    }
}
