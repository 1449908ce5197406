namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// Number badge; no behaviour beyond BadgeBase and its style.
    /// </summary>
    public class NumberBadge : BadgeBase
    {
    }
}
