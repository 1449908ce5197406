/*
 * Mirrors the Windows DWM corner preference values, so the numbers must match exactly.
 */
namespace Quavilor.GaldaRio.WPF.Controls
{
    internal enum DWM_WINDOW_CORNER_PREFERENCE
    {
        DWMWCP_DEFAULT = 0,
        DWMWCP_DONOTROUND = 1,
        DWMWCP_ROUND = 2,
        DWMWCP_ROUNDSMALL = 3
    }
}
