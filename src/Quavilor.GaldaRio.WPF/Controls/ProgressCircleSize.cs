/*
 * Progress circle sizes. Unknown comes first, so it is the default.
 */
namespace Quavilor.GaldaRio.WPF.Controls
{
    public enum ProgressCircleSize
    {
        Unknown,
        XLarge,
        Large,
        Medium,
        Small,
        SmallTitle,
    }
}
