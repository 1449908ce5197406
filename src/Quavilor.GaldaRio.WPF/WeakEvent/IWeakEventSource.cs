/*
 * Source side of the weak event pattern: register and unregister listeners, and raise events.
 */
namespace Quavilor.GaldaRio.WPF.WeakEvent
{
    public interface IWeakEventSource<T> where T : WeakEventArgs
    {
        void AddListener(IWeakEventListener<T> listener);
        void RemoveListener(IWeakEventListener<T> listener);
        void RaiseEvent(T args);
    }
}
