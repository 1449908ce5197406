/*
 * Carries the breakpoint range a window now falls in, set once in the constructor. Unlike the
 * other event argument types here, it is public.
 */
using Quavilor.GaldaRio.WPF.Controls.Enums;

namespace Quavilor.GaldaRio.WPF.EventHandlers
{
    public class WindowBreackpointRangeTypeChangedEventArgs
    {
        public WindowBreackpointRangeTypeChangedEventArgs(WindowBreakpointRangeType windowBreakpointType)
        {
            WindowBreakpointRangeType = windowBreakpointType;
        }

        public WindowBreakpointRangeType WindowBreakpointRangeType { get; private set; }
    }
}
