/*
 * Declares a badge type that adds nothing to BadgeBase.
 */
namespace Quavilor.GaldaRio.WPF.Controls
{
    public class DotBadge : BadgeBase
    {
        public DotBadge()
        {
        }
    }
}
