using System;
using System.Windows;
using System.Windows.Input;
using Velrazo.Debug.LogData;
using NgMonitor.Services;
using NgMonitor.View;

namespace NgMonitor.Commands
{
    /// <summary>
    /// Base of the window's commands: always executable, bound to one window.
    /// </summary>
    public abstract class NgMonitorCommand : ICommand
    {
        protected NgMonitorCommand(MainWindow wnd)
        {
            this.Window = wnd;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        protected MainWindow Window { get; private set; }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public abstract void Execute(object parameter);

        /// <summary>
        /// Tells the user, through the log when a definitions file has created it.
        /// </summary>
        protected static void Report(string message)
        {
            if (NgMonitorServices.Instance.Logger != null)
                NgMonitorServices.Instance.Logger.Log(PxDebugLogState.Warning, message, true);
            else
                MessageBox.Show(message, "NgMonitor", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// False, with a message, until a definitions file is loaded.
        /// </summary>
        protected static bool HasDefinitions()
        {
            if (NgMonitorServices.Instance.Debugger != null) return true;
            Report("Load a definitions file first.");
            return false;
        }
    }
}
