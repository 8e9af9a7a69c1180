using System.Windows;
using Velrazo.Debug.LogData;

namespace NgMonitor.Services
{
    /// <summary>
    /// Writes through the base class, then shows a message box when showMessage is true.
    /// </summary>
    public class NgMonitorLog : PxLogDataManager
    {
        public const string FILENAME = "NgMonitor.log";

        public NgMonitorLog() : base()
        {
        }

        public override void Log(PxDebugLogState state, string message, bool showMessage)
        {
            base.Log(state, message, showMessage);
            if (showMessage)
            {
                MessageBox.Show(message, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
