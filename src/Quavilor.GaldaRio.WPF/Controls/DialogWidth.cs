/*
 * Three dialog width choices, each named with its width number.
 */
namespace Quavilor.GaldaRio.WPF.Controls
{
    public enum DialogWidth
    {
        Width360,
        Width440,
        Width540,
    }
}
