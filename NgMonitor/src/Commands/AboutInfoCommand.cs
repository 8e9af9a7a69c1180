/*
 * Shows the about window as a modal dialog owned by the main window, so it stays above the main
 * window until closed.
 */
using NgMonitor.View;

namespace NgMonitor.Commands
{
    public class AboutInfoCommand : NgMonitorCommand
    {
        public AboutInfoCommand(MainWindow wnd) : base(wnd)
        {
        }

        public override void Execute(object parameter)
        {
            AboutWindow wnd = new AboutWindow();
            wnd.Owner = this.Window;
            wnd.ShowDialog();
        }
    }
}
