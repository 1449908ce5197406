using System;
using System.Collections.Generic;

namespace Quavilor.GaldaRio.WPF.WeakEvent
{
    /// <summary>
    /// Keeps its listeners by weak reference, so a registered control can still be collected.
    /// Raised from WMI and UISettings threads, so the list is guarded by a lock and listeners are
    /// called outside it; dead references are dropped as they are found.
    /// </summary>
    public class WeakEventSource<T> : IWeakEventSource<T> where T : WeakEventArgs
    {
        private readonly List<WeakReference<IWeakEventListener<T>>> _listeners = new List<WeakReference<IWeakEventListener<T>>>();

        public void AddListener(IWeakEventListener<T> listener)
        {
            lock (_listeners)
            {
                _listeners.RemoveAll(reference => !reference.TryGetTarget(out IWeakEventListener<T> target) || ReferenceEquals(target, listener));
                _listeners.Add(new WeakReference<IWeakEventListener<T>>(listener));
            }
        }

        public void RemoveListener(IWeakEventListener<T> listener)
        {
            lock (_listeners)
            {
                _listeners.RemoveAll(reference => !reference.TryGetTarget(out IWeakEventListener<T> target) || ReferenceEquals(target, listener));
            }
        }

        public void RaiseEvent(T args)
        {
            List<IWeakEventListener<T>> liveListeners = new List<IWeakEventListener<T>>();
            lock (_listeners)
            {
                _listeners.RemoveAll(reference => !reference.TryGetTarget(out IWeakEventListener<T> target));
                foreach (WeakReference<IWeakEventListener<T>> reference in _listeners)
                {
                    if (reference.TryGetTarget(out IWeakEventListener<T> target))
                    {
                        liveListeners.Add(target);
                    }
                }
            }

            foreach (IWeakEventListener<T> listener in liveListeners)
            {
                listener.ReceiveEvent(args);
            }
        }
    }
}
