/*
 * Shows the debugger's target name, connection type and connection state in a message box owned by
 * the main window.
 */
using System.Windows;
using Velrazo.Debug;
using NgMonitor.Services;
using NgMonitor.View;

namespace NgMonitor.Commands
{
    public class TargetInfoCommand : NgMonitorCommand
    {
        public TargetInfoCommand(MainWindow wnd) : base(wnd)
        {
        }

        public override void Execute(object parameter)
        {
            if (!HasDefinitions()) return;

            PxDebugger debugger = NgMonitorServices.Instance.Debugger;
            // The first two values come from the settings read from the definitions file, and the
            // connection state is read at the moment the command runs.
            string text = "Target: " + debugger.Settings.TargetName
                + "\nConnection: " + debugger.Settings.ConnectionType
                + "\nConnected: " + (debugger.IsConnected ? "yes" : "no");
            MessageBox.Show(this.Window, text, "Target info");
        }
    }
}
