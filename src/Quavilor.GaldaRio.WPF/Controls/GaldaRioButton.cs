#nullable enable
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// Internal button base with no behaviour of its own beyond ButtonBase.
    /// </summary>
    internal class GaldaRioButton : ButtonBase
    {
        public GaldaRioButton()
        {
        }
    }
}
