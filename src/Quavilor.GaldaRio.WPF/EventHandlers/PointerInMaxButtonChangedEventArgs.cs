/*
 * Carries a PointerInMaxButtonTypes value describing the pointer's state relative to a max button.
 * The property is named after its type and stays settable.
 */
using Quavilor.GaldaRio.WPF.Controls;

namespace Quavilor.GaldaRio.WPF.EventHandlers
{
    internal class PointerInMaxButtonChangedEventArgs
    {
        public PointerInMaxButtonChangedEventArgs(PointerInMaxButtonTypes pointerInMaxButtonType)
        {
            PointerInMaxButtonTypes = pointerInMaxButtonType;
        }

        public PointerInMaxButtonTypes PointerInMaxButtonTypes { get; set; }
    }
}
