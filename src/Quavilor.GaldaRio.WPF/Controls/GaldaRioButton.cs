/*
 * Declares an internal ButtonBase subclass that adds no behavior of its own.
 */
#nullable enable

namespace Quavilor.GaldaRio.WPF.Controls
{
    internal class GaldaRioButton : ButtonBase
    {
        public GaldaRioButton()
        {
        }
    }
}
