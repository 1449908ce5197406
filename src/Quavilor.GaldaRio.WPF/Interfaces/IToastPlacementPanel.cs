/*
 * Supplies the WPF panel that toasts are placed into.
 */
namespace Quavilor.GaldaRio.WPF.Interfaces
{
    public interface IToastPlacementPanel
    {
        System.Windows.Controls.Panel GetToastPlacementPanel();
    }
}
