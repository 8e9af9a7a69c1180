using System.Windows;
using Velrazo.Debug.LogData;

namespace NgMonitor.Services
{
    /// <summary>
    /// Only the message-box side of logging is overridden here; with showMessage false nothing is
    /// shown and nothing else is done in this override.
    /// </summary>
    public class NgMonitorLog : PxLogDataManager
    {
        public const string FILENAME = "NgMonitor.log";

        public NgMonitorLog() : base()
        {
        }

        public override void Log(PxDebugLogState state, string message, bool showMessage)
        {
            if (showMessage)
            {
                MessageBox.Show(message, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
