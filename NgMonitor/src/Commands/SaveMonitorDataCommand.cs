/*
 * Lets the user pick a .mon file name and has the model save the monitored variable names there.
 * Cancelling the dialog saves nothing.
 */
using Microsoft.Win32;
using NgMonitor.View;

namespace NgMonitor.Commands
{
    public class SaveMonitorDataCommand : NgMonitorCommand
    {
        public SaveMonitorDataCommand(MainWindow wnd) : base(wnd)
        {
        }

        public override void Execute(object parameter)
        {
            if (!HasDefinitions()) return;

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = LoadMonitorDataCommand.MonitorFileFilter;
            if (dlg.ShowDialog(this.Window) != true) return;

            this.Window.Model.SaveMonitorFile(dlg.FileName);
        }
    }
}
