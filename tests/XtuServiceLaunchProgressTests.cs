/*
 * Drives XtuServiceLaunchProgress through its six start-up steps, checking each task, progress
 * range and timestamp, and checking that nothing is left after clearing. A step past the last must
 * write exactly one warning to the event log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Intel.Utilities;
using Xunit;

namespace Intel.Utilities.Tests
{
    public class XtuServiceLaunchProgressTests
    {
        /// <summary>
        /// xUnit runs the constructor before each test, so every test starts with an empty log
        /// folder under Mono.
        /// </summary>
        public XtuServiceLaunchProgressTests()
        {
            // Mono writes the event log to files under this folder, emptied for each test.
            string event_log = Path.Combine(Path.GetTempPath(), "Intel.Utilities.Tests.EventLog");
            if (Directory.Exists(event_log))
            {
                Directory.Delete(event_log, true);
            }
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + event_log);
        }

        [Fact]
        public void SetupReadsBackEachStepThenNothingOnceCleared()
        {
            // There are six steps, and the last two share the same task text.
            string[] tasks = { "Starting the XTU service", "Loading the XTU service components", "Detecting the system's hardware", "Applying the tuning settings", "Finishing the XTU service start-up", "Finishing the XTU service start-up" };
            // There are seven bounds, and step i runs from progress[i] to progress[i+1]. For
            // example, step 2 runs from 50 to 75 and step 5 from 100 to 100.
            double[] progress = { 0, 25, 50, 75, 90, 100, 100 };
            for (int step = 0; step < tasks.Length; step++)
            {
                // The time is taken before the update, so the stamp must fall between this moment
                // and the assertion.
                DateTime before = DateTime.Now;
                XtuServiceLaunchProgress.UpdateProgressInfo(step == 0);

                XtuServiceLaunchProgress.ProgressInfo info = XtuServiceLaunchProgress.GetProgressInfo();

                Assert.Equal(tasks[step], info.InitTask);
                Assert.Equal(progress[step], info.MinProgress);
                Assert.Equal(progress[step + 1], info.MaxProgress);
                Assert.Equal(1, info.IncrementInterval);
                Assert.InRange(info.TimeStamp, before, DateTime.Now);
            }

            XtuServiceLaunchProgress.ClearProgressInfo();
            // Once cleared, setup reads null.
            Assert.Null(XtuServiceLaunchProgress.GetProgressInfo());
        }

        [Fact]
        public void StepPastTheLastIsLogged()
        {
            // The seventh call asks for index 6, one past the six steps.
            for (int step = 0; step < 7; step++)
            {
                XtuServiceLaunchProgress.UpdateProgressInfo(step == 0);
            }

            using (EventLog log = new EventLog("Application"))
            {
                // Exactly one entry is expected, because the constructor emptied the log.
                EventLogEntry logged = Assert.Single(log.Entries.Cast<EventLogEntry>());
                Assert.Equal(EventLogEntryType.Warning, logged.EntryType);
                Assert.Contains("No data for index=6", logged.Message);
            }
        }
    }
}
