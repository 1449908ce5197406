// Stand-in for Windows.System.Threading.ThreadPoolTimer: a one-shot timer over
// System.Threading.Timer that calls its handler on a thread-pool thread.
using global::System;

namespace Windows.System.Threading
{
    public delegate void TimerElapsedHandler(ThreadPoolTimer timer);

    /// <summary>
    /// Unlike Windows, this stub has no Delay or Period property and no periodic timer.
    /// </summary>
    public sealed class ThreadPoolTimer
    {
        private readonly global::System.Threading.Timer timer;

        private ThreadPoolTimer(TimerElapsedHandler handler, TimeSpan delay)
        {
            timer = new global::System.Threading.Timer(_ => handler(this), null, delay, global::System.Threading.Timeout.InfiniteTimeSpan);
        }

        public static ThreadPoolTimer CreateTimer(TimerElapsedHandler handler, TimeSpan delay)
        {
            return new ThreadPoolTimer(handler, delay);
        }

        public void Cancel()
        {
            timer.Dispose();
        }
    }
}
