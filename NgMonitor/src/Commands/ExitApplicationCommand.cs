/*
 * Closes the main window when run; the command makes no checks of its own.
 */
using NgMonitor.View;

namespace NgMonitor.Commands
{
    public class ExitApplicationCommand : NgMonitorCommand
    {
        public ExitApplicationCommand(MainWindow wnd) : base(wnd)
        {
        }

        public override void Execute(object parameter)
        {
            this.Window.Close();
        }
    }
}
