/*
 * Checks that RunPeriodicAsync waits 300 ms before its first call, repeats, and finishes once the
 * third call cancels its token.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using LorreVel.Shared.Helpers;
using Xunit;

namespace LorreVel.Tests
{
    public class PeriodicTasksHelperTests
    {
        [Fact]
        public async Task RunsAfterTheDueTimeRepeatsAndStopsOnceCancelled()
        {
            var ticks = 0;
            var clock = Stopwatch.StartNew();
            TimeSpan firstTick = TimeSpan.Zero;
            using (var cancellation = new CancellationTokenSource())
            {
                var run = PeriodicTasksHelper.RunPeriodicAsync(() =>
                {
                    if (++ticks == 1) firstTick = clock.Elapsed;
                    if (ticks == 3) cancellation.Cancel();
                    return Task.CompletedTask;
                }, TimeSpan.FromMilliseconds(300), TimeSpan.FromMilliseconds(20), cancellation.Token);

                // The 10-second bound makes a loop that ignores cancellation throw a
                // TimeoutException instead of hanging the test.
                await run.WaitAsync(TimeSpan.FromSeconds(10));
            }

            // 250 ms instead of 300 leaves slack for timer imprecision.
            Assert.True(firstTick >= TimeSpan.FromMilliseconds(250), $"first tick after {firstTick}");
            // With a 20 ms period, a loop still running would add calls during this pause and
            // break the count of 3.
            await Task.Delay(100);
            Assert.Equal(3, ticks);
        }
    }
}
