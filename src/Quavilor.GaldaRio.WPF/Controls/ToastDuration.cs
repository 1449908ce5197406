/*
 * Toast display length choices: short or long.
 */
namespace Quavilor.GaldaRio.WPF.Controls
{
    public enum ToastDuration
    {
        Short,
        Long
    }
}
