/*
 * Opens the settings window as a modal dialog over the main window, but only when HasDefinitions
 * returns true.
 */
using NgMonitor.View;

namespace NgMonitor.Commands
{
    public class SettingsInfoCommand : NgMonitorCommand
    {
        public SettingsInfoCommand(MainWindow wnd) : base(wnd)
        {
        }

        public override void Execute(object parameter)
        {
            if (!HasDefinitions()) return;

            SettingsWindow wnd = new SettingsWindow();
            wnd.Owner = this.Window;
            wnd.ShowDialog();
        }
    }
}
