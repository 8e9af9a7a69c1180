/*
 * Collects the board log into one text for a message box. It first checks that definitions are
 * loaded, that the debugger is connected and that a log memory area is defined. A failed check is
 * reported and ends the command.
 */
using System.Text;
using System.Windows;
using Velrazo.Debug;
using Velrazo.Debug.Data;
using NgMonitor.Services;
using NgMonitor.View;

namespace NgMonitor.Commands
{
    /// <summary>
    /// Reads the whole board log and shows it, one line per entry.
    /// </summary>
    public class LogDataCommand : NgMonitorCommand
    {
        public LogDataCommand(MainWindow wnd) : base(wnd)
        {
        }

        public override void Execute(object parameter)
        {
            if (!HasDefinitions()) return;

            PxDebugger debugger = NgMonitorServices.Instance.Debugger;
            if (!debugger.IsConnected)
            {
                Report("Not connected: connect to the board to read its log.");
                return;
            }

            if (!debugger.Settings.MemoryAreas.ContainsKey(PxDebugMemoryIds.LOG_MEMORY))
            {
                Report("The definitions file has no log memory.");
                return;
            }

            StringBuilder sb = new StringBuilder();
            // The iterator is reset first so that every run starts from the first entry of the
            // log.
            debugger.ResetLogIterator();
            // Reading stops at the first entry whose IsValid is false, so an empty log ends the
            // loop at once.
            for (PxDebugLogInfo info = debugger.ReadNextLogInfo(); info.IsValid; info = debugger.ReadNextLogInfo())
            {
                sb.AppendLine(PxDebugSystemUtility.CalculateTime(info.Time, debugger) + " s  " + info.Description);
            }

            // An empty builder means no valid entry was read.
            if (sb.Length == 0) sb.Append("The log is empty.");
            MessageBox.Show(this.Window, sb.ToString(), "Log data");
        }
    }
}
