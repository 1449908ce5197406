/*
 * Formats a HardwareCursorState as "Hardware-Cursor:" followed by the enum member name. A value
 * with no defined member yields an empty value, because Enum.GetName returns null.
 */
using System;

namespace Quavilor.SecondScreen.Connection.Protocol
{
    public sealed class HardwareCursorBody : IRtspBody
    {
        public const string HardwareCursorKey = "Hardware-Cursor";

        public HardwareCursorState State { get; private set; }

        public HardwareCursorBody(HardwareCursorState state)
        {
            State = state;
        }

        public override string ToString()
        {
            return RtspFormat.GetBody(HardwareCursorKey, Enum.GetName(typeof(HardwareCursorState), State));
        }
    }
}
