namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// Used when an item needs to be added to a page.
    /// </summary>
    public class AddButton : ButtonBase
    {
    }
}
