/*
 * Exposes an event raised when the window breakpoint range type changes.
 */
using Quavilor.GaldaRio.WPF.EventHandlers;

namespace Quavilor.GaldaRio.WPF.Interfaces
{
    public interface IWindowBreakpointRangeTypeProvider
    {
        event WindowBreakpointRangeTypeChangedEventHandler WindowBreakpointRangeTypeChanged;
    }
}
