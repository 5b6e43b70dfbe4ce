/*
 * Runs a dedicated thread at highest priority that sleeps Interval milliseconds and then raises
 * Elapsed with the current local time. It loops while AutoReset is true and stops after one tick
 * otherwise. Setting Enabled to true builds a fresh _TimerLoopState and a new thread. Setting it
 * to false clears that state's flag, so the thread ends after its current sleep without raising
 * the event. Dispose only disables the timer.
 */
using System;
using System.Threading;

namespace Intel.Utilities
{
    /// <summary>
    /// a substitute timer. Only verified to provide millisecond level of resolution.
    /// </summary>
    public class HighPriorityTimer : IDisposable
    {
        public double Interval;
        private _TimerLoopState m_LoopState;
        private Object m_Lock = new Object();

        /// <summary>
        /// Each thread gets its own state object. If the timer is re-enabled while an old thread
        /// still sleeps, the old thread's flag stays false, so it exits quietly instead of firing
        /// alongside the new one.
        /// </summary>
        private void _TimerLoop(object timer_loop_state)
        {
            _TimerLoopState state = (_TimerLoopState)timer_loop_state;

            while (state.m_KeepRunning)
            {
                // Interval is in milliseconds and is read again on each pass, so a change takes
                // effect from the next sleep.
                Thread.Sleep(TimeSpan.FromMilliseconds(this.Interval));

                //notify the callee about the timeout
                if (state.m_KeepRunning && Elapsed != null)
                {
                    Elapsed(this, DateTime.Now);
                }

                lock (m_Lock)
                {
                    if (!this.AutoReset)
                    {
                        state.m_KeepRunning = false;
                    }
                }
            }

            state.m_TimerThread = null;
        }

        public delegate void HighPriorityElapsedEventHandler(object sender, DateTime signal_time);
        
        public event HighPriorityElapsedEventHandler Elapsed;

        public bool AutoReset;

        public bool Enabled
        {
            get
            {
                return (m_LoopState != null && m_LoopState.m_KeepRunning);
            }
            set
            {
                lock (m_Lock)
                {
                    if (value == false && m_LoopState != null && m_LoopState.m_KeepRunning == true)
                    {
                        //kill the thread
                        m_LoopState.m_KeepRunning = false;
                        // Dropping the reference lets the next Enabled = true start a new thread
                        // even before this one wakes.
                        m_LoopState = null;
                    }
                    else if (value == true && (m_LoopState == null || m_LoopState.m_KeepRunning == false))
                    {
                        //fire the thread
                        m_LoopState = new _TimerLoopState();
                        m_LoopState.m_KeepRunning = true;

                        //create thread
                        m_LoopState.m_TimerThread = new Thread(this._TimerLoop);
                        m_LoopState.m_TimerThread.Priority = ThreadPriority.Highest;

                        m_LoopState.m_TimerThread.Start(m_LoopState);
                    }
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            this.Enabled = false;
        }

        #endregion


        private class _TimerLoopState
        {
            public Thread m_TimerThread;

            public bool m_KeepRunning;
        }
    }

}
