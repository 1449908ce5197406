/*
 * Reports the position of a given command bar button.
 */
namespace Quavilor.GaldaRio.WPF.Interfaces
{
    internal interface ICommandBarButtonIndexer
    {
        int GetIndex(ICommandBarButtonBase commandBarButton);
    }
}
