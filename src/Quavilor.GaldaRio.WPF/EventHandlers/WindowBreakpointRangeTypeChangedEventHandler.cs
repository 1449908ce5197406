/*
 * Public handler signature for window breakpoint range type changes.
 */
namespace Quavilor.GaldaRio.WPF.EventHandlers
{
    public delegate void WindowBreakpointRangeTypeChangedEventHandler(object sender, WindowBreackpointRangeTypeChangedEventArgs e);
}
