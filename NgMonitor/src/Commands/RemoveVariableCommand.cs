/*
 * Asks the main window to remove its selected variable from the monitored list when the command
 * runs.
 */
using NgMonitor.View;

namespace NgMonitor.Commands
{
    public class RemoveVariableCommand : NgMonitorCommand
    {
        public RemoveVariableCommand(MainWindow wnd) : base(wnd)
        {
        }

        public override void Execute(object parameter)
        {
            this.Window.RemoveSelectedVariableFromMonitor();
        }
    }
}
