using System;
using System.Threading;
using System.Threading.Tasks;

namespace LorreVel.Shared.Helpers
{
    public static class PeriodicTasksHelper
    {
        /// <summary>
        /// Runs onTick after dueTime, then every interval, until the token is cancelled. The awaits
        /// keep the caller's context, so a tick started on the UI thread runs there.
        /// </summary>
        public static async Task RunPeriodicAsync(Func<Task> onTick, TimeSpan dueTime, TimeSpan interval, CancellationToken token)
        {
            try
            {
                await Task.Delay(dueTime, token);
                while (true)
                {
                    await onTick();
                    await Task.Delay(interval, token);
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
            }
        }
    }
}
