/*
 * Tells handlers whether the primary screen is now in landscape; false means portrait.
 */
namespace Quavilor.GaldaRio.WPF.EventHandlers
{
    internal class PrimaryScreenOrientationChangedEventArgs
    {
        public PrimaryScreenOrientationChangedEventArgs(bool isLandscape)
        {
            IsLandscape = isLandscape;
        }
        public bool IsLandscape { get; set; }
    }
}
