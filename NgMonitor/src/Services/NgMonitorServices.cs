/*
 * Keeps one process-wide holder for the paths, debugger, logger and shared objects used across the
 * monitor. Instance is created on first use under a lock; Initialize must then be called once
 * before Debugger or Logger are read, since both stay null until it finishes.
 */
using System.IO;

using Velrazo.Debug;
using NgMonitor.ModelView;

namespace NgMonitor.Services
{
    public sealed class NgMonitorServices
    {
        #region Singleton

        public static NgMonitorServices Instance
        {
            get
            {
                // Double-checked: the outer test avoids taking the lock on every read, and the
                // inner one stops two threads that both passed the outer test from each creating
                // an instance.
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new NgMonitorServices();
                        }
                    }
                }
                return _instance;
            }
        }

        private NgMonitorServices()
        {
        }

        private static readonly object _syncRoot = new object();
        static NgMonitorServices _instance = null;
        #endregion

        #region Properties

        public string AppPath
        {
            get;
            private set;
        }

        public string WorkPath
        {
            get;
            private set;
        }

        public PxDebugger Debugger
        {
            get;
            private set;
        }

        public NgMonitorLog Logger
        {
            get;
            private set;
        }

        public string[] Arguments { get; set; }

        public INgMonitorSendDataProvider SendDataProvider
        {
            get;
            set;
        }

        public NgMonitorCommandsManager MonitorCommands
        {
            get;
            set;
        }
        #endregion

        #region Public Methods

        public void Initialize(string appPath, string monitorFile)
        {
            AppPath = appPath;
            WorkPath = AppPath;

            if (!string.IsNullOrEmpty(monitorFile))
            {
                // With a monitor file, the log is written next to it rather than next to the
                // application.
                WorkPath = Path.GetDirectoryName(monitorFile);
            }

            PxDebugger debugger = new PxDebugger();

            if (!string.IsNullOrEmpty(monitorFile))
            {
                debugger.Initialize(monitorFile);
            }

            Logger = new NgMonitorLog();
            string logfilename = Path.Combine(WorkPath, NgMonitorLog.FILENAME);
            // The debugger's settings decide whether the log appends; without a monitor file this
            // uses a debugger that was never initialized.
            Logger.Initialize(logfilename, debugger.Settings.AppendOnLog);

            // Assigned last, so Debugger is only visible once logging is ready.
            Debugger = debugger;
        }
        #endregion
    }
}
