/*
 * Reloads the monitor file last stored in the user settings. The model's RememberFile stores that
 * path whenever a monitor file is loaded or saved, so the setting is empty until then.
 */
using NgMonitor.Properties;
using NgMonitor.View;

namespace NgMonitor.Commands
{
    public class LoadLastMonitorDataCommand : NgMonitorCommand
    {
        public LoadLastMonitorDataCommand(MainWindow wnd) : base(wnd)
        {
        }

        public override void Execute(object parameter)
        {
            if (!HasDefinitions()) return;

            string filename = Settings.Default.LastMonitorFile;
            if (string.IsNullOrEmpty(filename))
            {
                Report("No monitor file has been loaded or saved yet.");
                return;
            }

            this.Window.Model.LoadMonitorFile(filename);
        }
    }
}
