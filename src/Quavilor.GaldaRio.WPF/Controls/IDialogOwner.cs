/*
 * Lets a dialog ask its owner to show or hide dimming.
 */
namespace Quavilor.GaldaRio.WPF.Controls
{
    public interface IDialogOwner
    {
        void ShowDialogDimEffect();
        void HideDialogDimEffect();
    }
}
