using System.Windows.Controls;

namespace NgMonitor.Controls
{
    /// <summary>
    /// Shows the model's cycle time values; its DataContext is the window's model.
    /// </summary>
    public partial class SystemVariablesPanel : UserControl
    {
        public SystemVariablesPanel()
        {
            this.InitializeComponent();
        }
    }
}
