using Quavilor.GaldaRio.WPF.WeakEvent;

namespace Quavilor.GaldaRio.WPF.Util
{
    /// <summary>
    /// Carries the system animation setting as read when the change was raised.
    /// </summary>
    public class AnimationsEnabledChangedEventArgs : WeakEventArgs
    {
        public AnimationsEnabledChangedEventArgs(object sender, bool animationsEnabled) : base(sender)
        {
            this.AnimationsEnabled = animationsEnabled;
        }

        public bool AnimationsEnabled { get; }
    }
}
