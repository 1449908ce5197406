/*
 * Queues toast messages per root element and shows them one at a time, so a later request waits
 * until the earlier toast closes. Each root's queue keeps the toast on screen at its head. The
 * public ShowToast enqueues and shows only when the queue was empty beforehand. The close path
 * dequeues that head and shows the next entry. A Window root is replaced by its content element,
 * so the window and its content share one queue, and queue access goes through a lock on the
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class ToastService
    {
		#region Singleton instance

        /// <summary>
        /// Lock object for creating the shared instance; the null check is repeated inside the lock
        /// so two threads that both saw null create only one instance.
        /// </summary>
        private static object _instanceLockObject = new object();
        private static ToastService _instance = null;

        public static ToastService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new ToastService();
                        }
                    }
                }

                return _instance;
            }
        }
		#endregion

        /// <summary>
        /// Maps each root element to its pending toasts; the head entry is the one currently shown
        /// and stays queued until its toast closes.
        /// </summary>
        private Dictionary<UIElement, Queue<ToastInfo>> _toastMessagesQueue;

        private ToastService()
        {
            _toastMessagesQueue = new Dictionary<UIElement, Queue<ToastInfo>>();
        }

        /// <summary>
        /// Show a toast with the specified message and display duration.
        /// It uses Application.Current.MainWindow as root.
        /// </summary>
        /// <param name="message">The message to be displayed</param>
        /// <param name="duration">The display duration</param>
        public void ShowToast(string message, ToastDuration duration)
        {
            ShowToast(message, duration, Application.Current.MainWindow);
        }

        /// <summary>
        /// Show a toast with the specified message, display duration and root UIElement.
        /// </summary>
        /// <param name="message">The message to be displayed</param>
        /// <param name="duration">The display duration</param>
        /// <param name="rootUIElement">The root UIElement</param>
        public void ShowToast(string message, ToastDuration duration, UIElement rootUIElement)
        {
            rootUIElement = GetUIElementFromWindow(rootUIElement);
            // The count is read before enqueuing, and zero means nothing is showing for this root.
            // For example, the first call sees 0 and shows its toast, while a second call made
            // while it is up sees 1, queues its entry and returns.
            int count = GetToastInfosCount(rootUIElement);

            EnqueueToastInfo(rootUIElement, message, duration);

            if (count >= 1)
            {
                return;
            }

            // Peek, not Dequeue, so the entry stays at the head while its toast is visible.
            ToastInfo toastInfo = PeekToastInfo(rootUIElement);
            if (toastInfo == null)
            {
                return;
            }

            ShowToast(rootUIElement, toastInfo);
        }

        private UIElement GetUIElementFromWindow(UIElement rootUIElement)
        {
            if (rootUIElement is Window window)
            {
                if (window.Content is UIElement content)
                {
                    return content;
                }
            }

            return rootUIElement;
        }

        private int GetToastInfosCount(UIElement rootUIElement)
        {
            int count = 0;

            lock (_toastMessagesQueue)
            {
                if (!_toastMessagesQueue.ContainsKey(rootUIElement))
                {
                    return 0;
                }

                count = _toastMessagesQueue[rootUIElement].Count;
            }

            return count;
        }

        private void EnqueueToastInfo(UIElement rootUIElement, string message, ToastDuration duration)
        {
            lock (_toastMessagesQueue)
            {
                if (!_toastMessagesQueue.ContainsKey(rootUIElement))
                {
                    _toastMessagesQueue[rootUIElement] = new Queue<ToastInfo>();
                }

                var toastInfo = new ToastInfo()
                {
                    Message = message,
                    Duration = duration
                };

                _toastMessagesQueue[rootUIElement].Enqueue(toastInfo);
            }
        }

        private ToastInfo DequeueToastInfo(UIElement rootUIElement)
        {
            ToastInfo toastInfo = null;

            lock (_toastMessagesQueue)
            {
                if (!_toastMessagesQueue.ContainsKey(rootUIElement))
                {
                    return null;
                }

                // Queue.Dequeue throws on an empty queue; this is only reached from the close
                // path, for a root whose shown entry was queued.
                toastInfo = _toastMessagesQueue[rootUIElement].Dequeue();
            }

            return toastInfo;
        }

        private ToastInfo PeekToastInfo(UIElement rootUIElement)
        {
            ToastInfo toastInfo = null;

            lock (_toastMessagesQueue)
            {
                if (!_toastMessagesQueue.ContainsKey(rootUIElement))
                {
                    return null;
                }

                // Queue.Peek throws on an empty queue; both callers reach it only after an enqueue
                // or a positive count.
                toastInfo = _toastMessagesQueue[rootUIElement].Peek();
            }

            return toastInfo;
        }
        
        /// <summary>
        /// Subscribes before Show so the close is observed; when Show returns false the close path
        /// runs at once, dropping this entry and moving on to the next one instead of leaving the
        /// queue waiting.
        /// </summary>
        private void ShowToast(UIElement rootUIElement, ToastInfo toastInfo)
        {
            var toast = new Toast();
            toast.Closed += Toast_Closed;
            if (!toast.Show(toastInfo.Message, toastInfo.Duration, rootUIElement))
            {
                // If toast fails to show
                OnClosed(toast);
            }
        }

        /// <summary>
        /// Unsubscribes, removes the finished head entry and shows the next one for the same root.
        /// The root is taken from the toast's PlacementTarget, which must be the element the entry
        /// was queued under for the right queue to advance.
        /// </summary>
        private void OnClosed(Toast toast)
        {
            toast.Closed -= Toast_Closed;

            DequeueToastInfo(toast.PlacementTarget);

            if (GetToastInfosCount(toast.PlacementTarget) <= 0)
            {
                return;
            }

            ToastInfo toastInfo = PeekToastInfo(toast.PlacementTarget);
            if (toastInfo == null)
            {
                return;
            }

            ShowToast(toast.PlacementTarget, toastInfo);
        }

        private void Toast_Closed(object sender, EventArgs e)
        {
            Toast toast = sender as Toast;
            if (toast == null)
            {
                return;
            }

            OnClosed(toast);
        }
    }

    internal class ToastInfo
    {
        public string Message { get; set; }
        public ToastDuration Duration { get; set; }
    }

}
