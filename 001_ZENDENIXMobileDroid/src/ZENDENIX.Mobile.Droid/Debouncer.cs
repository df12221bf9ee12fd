/*
 * Delays an action until calls stop. Each Invoke stores the value and pushes a one-shot timer back
 * by the delay. When the timer fires, OnElapsed runs the action with the latest value on a
 * thread-pool thread. All fields are guarded by one lock, and Dispose stops the timer and makes
 * later calls do nothing.
 */
using System;
using System.Threading;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Runs an action with the last value it was given once no new value came for the given time
    /// </summary>
    public class Debouncer<T> : IDisposable
    {
        private readonly TimeSpan delay;
        private readonly Action<T> action;
        private readonly object sync = new object();
        private Timer timer;
        private T lastValue;
        private bool disposed;

        public Debouncer(TimeSpan delay, Action<T> action)
        {
            this.delay = delay;
            this.action = action;
        }

        public void Invoke(T value)
        {
            lock (sync)
            {
                if (disposed)
                {
                    return;
                }

                lastValue = value;
                if (timer == null)
                {
                    // An infinite period makes the timer fire once. For a 300 ms delay, Invoke(a)
                    // at 0 and Invoke(b) at 100 run the action once, with b, at 400.
                    timer = new Timer(OnElapsed, null, delay, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Change(delay, Timeout.InfiniteTimeSpan);
                }
            }
        }

        private void OnElapsed(object state)
        {
            T value;
            lock (sync)
            {
                if (disposed)
                {
                    return;
                }

                value = lastValue;
            }

            action(value);
        }

        public void Dispose()
        {
            lock (sync)
            {
                disposed = true;
                timer?.Dispose();
                timer = null;
            }
        }
    }
}
