/*
 * Declares a badge kind that adds nothing to BadgeBase.
 */
namespace Quavilor.GaldaRio.WPF.Controls {
    public class TextBadge : BadgeBase {
    }
}
