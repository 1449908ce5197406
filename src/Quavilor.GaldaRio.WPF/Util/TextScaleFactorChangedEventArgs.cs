/*
 * Carries the new system text scale factor, along with its sender, to weak-event listeners when
 * that setting changes.
 */
using Quavilor.GaldaRio.WPF.WeakEvent;

namespace Quavilor.GaldaRio.WPF.Util
{
    public class TextScaleFactorChangedEventArgs : WeakEventArgs
    {
        public TextScaleFactorChangedEventArgs(object sender, double textScaleFactor) : base(sender)
        {
            this.TextScaleFactor = textScaleFactor;
        }

        public double TextScaleFactor { get; }
    }
}
