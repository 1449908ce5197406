/*
 * Dialog buttons: none, primary, secondary or close.
 */
namespace Quavilor.GaldaRio.WPF.Controls
{
    public enum DialogButton
    {
        None,
        Primary,
        Secondary,
        Close,
    }
}
