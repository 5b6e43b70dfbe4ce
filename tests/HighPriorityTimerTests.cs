/*
 * Times HighPriorityTimer in real time, counting Elapsed calls with Interlocked because they may
 * arrive on other threads.
 */
using System.Threading;
using Intel.Utilities;
using Xunit;

namespace Intel.Utilities.Tests
{
    public class HighPriorityTimerTests
    {
        [Fact]
        public void RepeatsUntilDisabledAndNoMoreAfter()
        {
            int count = 0;
            HighPriorityTimer timer = new HighPriorityTimer { Interval = 100, AutoReset = true };
            timer.Elapsed += (sender, signal_time) => Interlocked.Increment(ref count);
            timer.Enabled = true;
            Thread.Sleep(250);
            timer.Enabled = false;
            // This short pause lets a tick that is already running finish before the count is
            // taken.
            Thread.Sleep(10);
            int stopped_at = count;
            Thread.Sleep(250);

            Assert.InRange(stopped_at, 1, 3);
            // The count must not rise once Enabled is false.
            Assert.Equal(stopped_at, count);
            Assert.False(timer.Enabled);
        }

        [Fact]
        public void FiresOnceWithoutAutoResetAndAgainWhenReenabled()
        {
            int count = 0;
            using (HighPriorityTimer timer = new HighPriorityTimer { Interval = 30, AutoReset = false })
            {
                timer.Elapsed += (sender, signal_time) => Interlocked.Increment(ref count);
                timer.Enabled = true;
                Thread.Sleep(250);

                // Without AutoReset there is exactly one tick, and the timer turns itself off.
                Assert.Equal(1, count);
                Assert.False(timer.Enabled);

                timer.Enabled = true;
                Thread.Sleep(250);

                // Re-enabling the timer gives exactly one more tick.
                Assert.Equal(2, count);
            }
        }
    }
}
