/*
 * Passes service-start progress between processes through string values in the StartProgress
 * subkey under HKEY_LOCAL_MACHINE. The writing side advances through the fixed ProgressData steps
 * with UpdateProgressInfo. Each write stores the step's task text, its MinProgress, the next
 * step's MinProgress as the maximum, the increment interval and the current time in ticks;
 * ClearProgressInfo removes the task text. The reading side calls GetProgressInfo, which parses
 * those values back into a ProgressInfo or returns null. All calls share one cached RegistryKey
 * under TheLock, and whichever call sees a minimum of 100 or more closes the key and clears the
 * cache, so the next call opens it again.
 */
using System;
using System.Threading;
using Microsoft.Win32;
using System.Diagnostics;
using Intel.Utilities;

namespace Intel.Utilities
{
    // Definition of registry keys used to pass the status of XTU service initialization back to XTU Setup during install
    public static class XtuServiceLaunchProgress
    {
        // Name of the task we are about to perform
        public const string InitTask = "InitTask";

        //pre-increment value progress must make before if is forced to move on to the next task
        public const string MinProgress = "MinProgress";

        //max value so jump to if current task fails or app becomes ready to run status
        public const string MaxProgress = "MaxProgress";

        // Delay between increments over a max time
        // min/max progress= IncrementInterval * N
        public const String IncrementInterval = "IncrementInterval";

        // Time we started processing this message
        public const string TimeStamp = "TimeStamp";

        // Where in registry is this information kept
        public const string StartProgress = "StartProgress";

        // Lock object for syncronization
        static private Object TheLock = new Object();

        // Registry key we're keeping this information in.
        static private RegistryKey TheRK = null;

        // Information used to track the progress of starting up the XTU service during XTU install
        public class _ProgressInfo
        {
            /// <summary>
            /// Text describing the current step; when written, it becomes the InitTask value.
            /// </summary>
            public String InitTask;
            public double MinProgress;

            // rate of increment (percent/second)
            public double IncrementInterval;

            /// <summary>
            /// Validates the same way SetProgress does, so a bad ProgressData row throws on first
            /// use of the class rather than at write time.
            /// </summary>
            public _ProgressInfo(String task, double min_progress, double inc_interval)
            {
                if (min_progress < 0 || min_progress > 100)
                    throw (new ArgumentOutOfRangeException("min_progress", "must be >=0 and <=100"));

                if (inc_interval <= 0)
                    throw (new ArgumentOutOfRangeException("inc_interval", "must be > 0"));

                InitTask = task;
                MinProgress = min_progress;
                IncrementInterval = inc_interval;
            }
        }

        /// <summary>
        /// Position in ProgressData of the last written step. It is changed only inside TheLock by
        /// UpdateProgressInfo, and it keeps counting past the end of the table.
        /// </summary>
        private static int _ProgressInfoIndex = 0;

        /// <summary>
        /// What a reader gets back: a step, its upper bound and the time it was written.
        /// </summary>
        public class ProgressInfo : _ProgressInfo
        {
            /// <summary>
            /// Rebuilt from the stored tick count; a missing TimeStamp value yields ticks 0.
            /// </summary>
            public DateTime TimeStamp;
            public double MaxProgress;

            public ProgressInfo(String task, double min_progress, double max_progress, double inc_interval, DateTime ts)
                : base(task, min_progress, inc_interval)
            {
                MaxProgress = max_progress;
                TimeStamp = ts;
            }
        }

        //Number of steps to the XTU service actually launching
        private static _ProgressInfo[] ProgressData =
        {
            new _ProgressInfo(Intel.Utilities.Properties.Resources.XtuLaunchStatus_0, 0, 1),
            new _ProgressInfo(Intel.Utilities.Properties.Resources.XtuLaunchStatus_25, 25, 1),
            new _ProgressInfo(Intel.Utilities.Properties.Resources.XtuLaunchStatus_50, 50, 1),
            new _ProgressInfo(Intel.Utilities.Properties.Resources.XtuLaunchStatus_75, 75, 1),
            new _ProgressInfo(Intel.Utilities.Properties.Resources.XtuLaunchStatus_100, 90, 1),
            new _ProgressInfo(Intel.Utilities.Properties.Resources.XtuLaunchStatus_100, 100, 1)
        };

        // Read the last progress information from the registry. Return null if nothing there (or error reading).
        static public ProgressInfo GetProgressInfo()
        {
            // Returns null when the key does not exist, when InitTask is missing, or when any
            // value fails to read or parse. Each failure is logged and nulls the task name, so a
            // partial result is never returned.
            ProgressInfo progress_info = null;
            lock (TheLock)
            {
                if (TheRK == null)
                {
                    // Opened read-only. OpenSubKey gives null if the key is absent, and the
                    // attempt is repeated on each later call.
                    TheRK = Registry.LocalMachine.OpenSubKey(String.Format("{0}\\{1}", @"SOFTWARE\Intel\XTUservice", StartProgress), false);
                }

                if (TheRK != null)
                {
                    String init_task_name = null;
                    double min_progress = 0;
                    double max_progress = 0;
                    double time_interval = 0;
                    long ts = 0;
                    object o = null;

                    try
                    {
                        o = TheRK.GetValue(InitTask, null);
                        // The cast throws if InitTask holds a non-string, and the catch logs that.
                        init_task_name = (String)o;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandling.Log(EventLogEntryType.Error, String.Format("Failed to get {0}: type={1} value={2}", InitTask, o != null ? o.GetType().ToString() : "null", o != null ? o.ToString() : "null"), ex);
                        init_task_name = null;
                    }
                    try
                    {
                        // SetProgress wrote these values as strings using the current culture,
                        // which is the same culture double.Parse uses here; a missing value falls
                        // back to the given default.
                        o = TheRK.GetValue(MinProgress, "0");
                        min_progress = double.Parse(o.ToString());
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandling.Log(EventLogEntryType.Error, String.Format("Failed to get {0}: type={1} value={2}", MinProgress, o != null ? o.GetType().ToString() : "null", o != null ? o.ToString() : "null"), ex);
                        init_task_name = null;
                    }

                    try
                    {
                        o = TheRK.GetValue(MaxProgress, "0");
                        max_progress = double.Parse(o.ToString());
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandling.Log(EventLogEntryType.Error, String.Format("Failed to get {0}: type={1} value={2}", MaxProgress, o != null ? o.GetType().ToString() : "null", o != null ? o.ToString() : "null"), ex);
                        init_task_name = null;
                    }

                    try
                    {
                        o = TheRK.GetValue(IncrementInterval, "1");
                        time_interval = double.Parse(o.ToString());
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandling.Log(EventLogEntryType.Error, String.Format("Failed to get {0}: type={1} value={2}", IncrementInterval, o != null ? o.GetType().ToString() : "null", o != null ? o.ToString() : "null"), ex);
                        init_task_name = null;
                    }

                    try
                    {
                        o = TheRK.GetValue(TimeStamp, "0");
                        ts = long.Parse(o.ToString());
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandling.Log(EventLogEntryType.Error, String.Format("Failed to get {0}: type={1} value={2}", TimeStamp, o != null ? o.GetType().ToString() : "null", o != null ? o.ToString() : "null"), ex);
                        init_task_name = null;
                    }

                    if (init_task_name != null)
                    {
                        // Example: InitTask text present, MinProgress 25, MaxProgress 50,
                        // IncrementInterval 1 and TimeStamp ticks T produce ProgressInfo(text, 25,
                        // 50, 1, new DateTime(T)).
                        progress_info = new ProgressInfo(init_task_name, min_progress, max_progress, time_interval, new DateTime(ts));
                    }
                    // Reaching 100 ends the run, so the cached key is released here even though
                    // the values just read are still returned.
                    if (min_progress >= 100)
                    {
                        // done - close RK
                        TheRK.Close();
                        TheRK = null;
                    }
                }
            }
            return progress_info;
        }

        /// <summary>
        /// start_at_zero writes step 0; otherwise the next step is written. The maximum is the
        /// following step's MinProgress, or 100 for the last step. Successive calls write 0-25,
        /// 25-50, 50-75, 75-90, 90-100 and then 100-100, which closes the key, and any further call
        /// only logs a warning.
        /// </summary>
        static public void UpdateProgressInfo(bool start_at_zero)
        {
            lock (TheLock)
            {
                if (start_at_zero)
                    _ProgressInfoIndex = 0;
                else {
                    _ProgressInfoIndex++;
                }

                if(_ProgressInfoIndex < ProgressData.Length)
                    SetProgress(ProgressData[_ProgressInfoIndex].InitTask, ProgressData[_ProgressInfoIndex].MinProgress,
                                    _ProgressInfoIndex < ProgressData.Length - 1 ? ProgressData[_ProgressInfoIndex + 1].MinProgress : 100,
                                    ProgressData[_ProgressInfoIndex].IncrementInterval);
                else
                    ExceptionHandling.Log(EventLogEntryType.Warning, String.Format("Unable to report XTU launch status for. No data for index={0}", _ProgressInfoIndex));
            }
        }

        /// <summary>
        /// Removes the task text and writes 0, 0 and 1, so a reader then gets null; the step index
        /// is left unchanged.
        /// </summary>
        static public void ClearProgressInfo()
        {
            SetProgress(null, 0, 0, 1);
        }

        // Set the progress for starting the XTU service, write to the registry
        static private void SetProgress(String task, double min_progress, double max_progress, double inc_interval)
        {
            // Arguments are checked before the lock is taken, so an invalid call throws without
            // touching the registry.
            if (min_progress < 0 || min_progress > 100)
                throw (new ArgumentOutOfRangeException("min_progress", "must be >=0 and <=100"));

            if (max_progress < 0 || max_progress > 100)
                throw (new ArgumentOutOfRangeException("max_progress", "must be >=0 and <=100"));

            if (min_progress > max_progress)
                throw (new ArgumentOutOfRangeException("min_progress", "must be <= max_progress"));

            if (inc_interval <= 0)
                throw (new ArgumentOutOfRangeException("inc_interval", "must be > 0"));

            lock (TheLock)
            {
                //open or create
                if (TheRK == null)
                {
                    // Creates the key if it does not exist; otherwise opens it for writing.
                    TheRK = Registry.LocalMachine.CreateSubKey(String.Format("{0}\\{1}", @"SOFTWARE\Intel\XTUservice", StartProgress), RegistryKeyPermissionCheck.ReadWriteSubTree);
                }

                if (TheRK != null)
                {
                    // Set our progress values.
                    if (task != null)
                        TheRK.SetValue(InitTask, task, RegistryValueKind.String);
                    else
                    {
                        // Deleting with false as the second argument does not throw when the value
                        // is absent. Any other failure is logged and the remaining values are
                        // still written.
                        try
                        {
                            // remove the data from the registry, if present
                            TheRK.DeleteValue(InitTask, false);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandling.Log(EventLogEntryType.Warning, String.Format("Error deleting registry name/value pair ({0}).", InitTask), ex);
                        }
                    }
                    // Each number is stored as text in the current culture, and GetProgressInfo
                    // parses it back.
                    TheRK.SetValue(MinProgress, min_progress.ToString(), RegistryValueKind.String);
                    TheRK.SetValue(MaxProgress, max_progress.ToString(), RegistryValueKind.String);
                    TheRK.SetValue(IncrementInterval, inc_interval.ToString(), RegistryValueKind.String);
                    // Stored as DateTime ticks, matching the new DateTime(ts) in GetProgressInfo.
                    TheRK.SetValue(TimeStamp, DateTime.Now.Ticks.ToString(), RegistryValueKind.String);

                    //force everything to disk
                    TheRK.Flush();

                    // Close the key when we are done.
                    if (min_progress >= 100)
                    {
                        // done - close RK
                        TheRK.Close();
                        // Clearing the cache makes the next call open the key again.
                        TheRK = null;
                    }
                }
                else
                {
                    ExceptionHandling.Log(EventLogEntryType.Warning, String.Format("Unable to report start min_progress: task=\"{0}\", min_progress={1}, max_progress={2}", task, min_progress, max_progress));
                }
            }
        }
    }
}
