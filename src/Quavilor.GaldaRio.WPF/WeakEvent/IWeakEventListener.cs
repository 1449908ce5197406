/*
 * Receiver side of the weak event pattern, which gets each raised args object.
 */
namespace Quavilor.GaldaRio.WPF.WeakEvent
{
    public interface IWeakEventListener<T> where T : WeakEventArgs
    {
        void ReceiveEvent(T args);
    }
}
