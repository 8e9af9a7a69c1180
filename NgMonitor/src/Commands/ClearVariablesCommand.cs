/*
 * Empties the monitored variable list through the model; the list of project variables is left as
 * it is.
 */
using NgMonitor.View;

namespace NgMonitor.Commands
{
    public class ClearVariablesCommand : NgMonitorCommand
    {
        public ClearVariablesCommand(MainWindow wnd) : base(wnd)
        {
        }

        public override void Execute(object parameter)
        {
            this.Window.Model.ClearVariables();
        }
    }
}
