/*
 * Result values: None, or the primary or secondary button.
 */
namespace Quavilor.GaldaRio.WPF.Controls
{
    public enum ButtonResult
    {
        None,
        Primary,
        Secondary,
    }
}
