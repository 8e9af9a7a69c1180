/*
 * Lets the user choose a monitor file and loads it through the model, which replaces the monitored
 * variables with the names in the file.
 */
using Microsoft.Win32;
using NgMonitor.View;

namespace NgMonitor.Commands
{
    public class LoadMonitorDataCommand : NgMonitorCommand
    {
        public LoadMonitorDataCommand(MainWindow wnd) : base(wnd)
        {
        }

        public override void Execute(object parameter)
        {
            if (!HasDefinitions()) return;

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = MonitorFileFilter;
            if (dlg.ShowDialog(this.Window) != true) return;

            this.Window.Model.LoadMonitorFile(dlg.FileName);
        }

        /// <summary>
        /// Shared with the save and build commands, so all three file dialogs offer the same .mon
        /// filter.
        /// </summary>
        internal const string MonitorFileFilter = "Monitor files (*.mon)|*.mon|All files (*.*)|*.*";
    }
}
