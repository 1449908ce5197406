/*
 * Toggle switch variants, with Default as the default value.
 */
namespace Quavilor.GaldaRio.WPF.Controls.Enums
{
    public enum ToggleSwitchType
    {
        Default,
        Main,
    }
}
