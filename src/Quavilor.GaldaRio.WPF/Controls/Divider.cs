/*
 * Declares a Separator subclass that adds no behavior of its own.
 */
using System.Windows.Controls;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class Divider : Separator
    {
        public Divider()
        {
        }
    }
}
