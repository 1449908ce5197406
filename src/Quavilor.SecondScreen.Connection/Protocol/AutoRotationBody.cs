/*
 * Formats an AutoRotationState as "Auto-Rotation:" followed by the enum member name. A value with
 * no defined member gives an empty value, because Enum.GetName returns null.
 */
using System;

namespace Quavilor.SecondScreen.Connection.Protocol
{
    public sealed class AutoRotationBody : IRtspBody
    {
        public const string AutoRotationKey = "Auto-Rotation";

        public AutoRotationState State { get; private set; }

        public AutoRotationBody(AutoRotationState state)
        {
            State = state;
        }

        public override string ToString()
        {
            return RtspFormat.GetBody(AutoRotationKey, Enum.GetName(typeof(AutoRotationState), State));
        }
    }
}
