using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Droid
{
    public static class TaskActions
    {
        /// <summary>
        /// Runs the action every interval (the first time after one interval) until the token is cancelled;
        /// the task then completes.
        /// </summary>
        public static Task Repeat(this TaskFactory factory, TimeSpan interval, Action action, CancellationToken token)
        {
            return factory.StartNew(() =>
            {
                // WaitOne returns true once the token is cancelled, which ends the loop; otherwise
                // it times out after the interval and the action runs. An exception from the
                // action faults the task.
                while (!token.WaitHandle.WaitOne(interval))
                {
                    action();
                }
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }
    }
}
