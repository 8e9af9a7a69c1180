/*
 * Opens the manual file with Process.Start, or reports the full path when the file is not there.
 */
using System;
using System.Diagnostics;
using System.IO;
using NgMonitor.View;

namespace NgMonitor.Commands
{
    /// <summary>
    /// Opens the manual shipped beside the program.
    /// </summary>
    public class ShowManualCommand : NgMonitorCommand
    {
        public const string FILENAME = "NgMonitorManual.txt";

        public ShowManualCommand(MainWindow wnd) : base(wnd)
        {
        }

        public override void Execute(object parameter)
        {
            // The manual is looked for beside the program, in the application base directory, not
            // in the working directory.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FILENAME);
            if (!File.Exists(path))
            {
                Report("The manual " + path + " is missing.");
                return;
            }

            Process.Start(path);
        }
    }
}
