/*
 * Tells handlers whether the system switched into tablet mode (true) or out of it.
 */
namespace Quavilor.GaldaRio.WPF.EventHandlers
{
    internal class TabletModeChangedEventArgs
    {
        public TabletModeChangedEventArgs(bool isTabletMode)
        {
            IsTabletMode = isTabletMode;
        }

        public bool IsTabletMode { get; set; }
    }
}
