/*
 * Asks the main window to add the variables selected in its list to the monitored list.
 */
using NgMonitor.View;

namespace NgMonitor.Commands
{
    public class AddVariableCommand : NgMonitorCommand
    {
        public AddVariableCommand(MainWindow wnd) : base(wnd)
        {
        }

        public override void Execute(object parameter)
        {
            this.Window.AddSelectedVariableToMonitor();
        }
    }
}
