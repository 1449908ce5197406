using System;

namespace Quavilor.GaldaRio.WPF.WeakEvent
{
    /// <summary>
    /// Base of the payloads raised through a weak event source; carries the object that raised it.
    /// </summary>
    public class WeakEventArgs : EventArgs
    {
        public WeakEventArgs(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }
}
