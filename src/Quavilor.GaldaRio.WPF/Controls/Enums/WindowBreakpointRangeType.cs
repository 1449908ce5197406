/*
 * Window size ranges, ordered from Small up to Huge.
 */
namespace Quavilor.GaldaRio.WPF.Controls.Enums
{
    public enum WindowBreakpointRangeType
    {
        Small,
        Medium,
        Large,
        ExtraLarge,
        Huge,
    }
}
