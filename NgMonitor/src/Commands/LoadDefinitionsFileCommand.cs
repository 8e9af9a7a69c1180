/*
 * Lets the user pick a definitions XML file and rebuilds the services, the model and the window
 * bindings from it.
 */
using System;
using Microsoft.Win32;
using NgMonitor.Services;
using NgMonitor.View;

namespace NgMonitor.Commands
{
    public class LoadDefinitionsFileCommand : NgMonitorCommand
    {
        public LoadDefinitionsFileCommand(MainWindow wnd) : base(wnd)
        {
        }

        public override void Execute(object parameter)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Definitions (*.xml)|*.xml|All files (*.*)|*.*";
            if (dlg.ShowDialog(this.Window) != true) return;

            // An open connection is stopped before the services are initialized from the new file.
            if (this.Window.Model.IsConnected) this.Window.Model.StopConnection();

            NgMonitorServices.Instance.Initialize(AppDomain.CurrentDomain.BaseDirectory, dlg.FileName);
            // Initialize takes the debugger from the services again and creates new lists, so
            // UpdateDataContext must follow to bind the window to them.
            this.Window.Model.Initialize();
            this.Window.UpdateDataContext();
        }
    }
}
