/*
 * Dropdown variants: command bar, sub app bar or normal.
 */
namespace Quavilor.GaldaRio.WPF.Controls
{
    public enum DropdownType
    {
        CommandBar,
        SubAppBar,
        Normal
    }
}
