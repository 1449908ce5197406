/*
 * Command bar button display states: icon with label, or icon only.
 */
namespace Quavilor.GaldaRio.WPF.Controls.Enums
{
    public enum CommandBarButtonStatusTypes
    {
        IconLabel,
        Icon
    }
}
