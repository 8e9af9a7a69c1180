/*
 * Toggles the board connection: it disconnects when the model reports a connection and connects
 * otherwise. Nothing happens when HasDefinitions is false.
 */
using NgMonitor.View;

namespace NgMonitor.Commands
{
    public class ConnectDisconnectCommand : NgMonitorCommand
    {
        public ConnectDisconnectCommand(MainWindow wnd) : base(wnd)
        {
        }

        public override void Execute(object parameter)
        {
            if (!HasDefinitions()) return;

            if (this.Window.Model.IsConnected)
                this.Window.Model.StopConnection();
            else
                this.Window.Model.StartConnection();
        }
    }
}
