/*
 * Checks that a structure is selected, asks for a vector's element range, and lets the user tick
 * fields in BuildDataWindow. It then asks for a file name, writes the variable names to that file
 * and loads it through the model. Cancelling any of the dialogs ends the command before anything
 * is written.
 */
using System.IO;
using System.Text;
using Microsoft.Win32;
using Velrazo.Debug.Data;
using NgMonitor.Builder;
using NgMonitor.View;

namespace NgMonitor.Commands
{
    /// <summary>
    /// Writes a monitor file with the chosen fields of the selected structure, for the chosen
    /// elements when it is a vector, and loads it into the monitor.
    /// </summary>
    public class BuildMonitorFileCommand : NgMonitorCommand
    {
        public BuildMonitorFileCommand(MainWindow wnd) : base(wnd)
        {
        }

        public override void Execute(object parameter)
        {
            PxDebugVariable variable = this.Window.lvGlobal.SelectedItem as PxDebugVariable;
            if (variable == null || !variable.IsStruct)
            {
                Report("Select a structure variable in the variables list.");
                return;
            }

            // For a structure that is not a vector, start and end stay 0, so the loop below runs
            // once, with element 0.
            int start = 0;
            int end = 0;
            if (variable.IsVector && !this.Window.Model.AskVectorRange(variable, out start, out end)) return;

            BuildDataWindow wnd = new BuildDataWindow();
            wnd.Owner = this.Window;
            wnd.Settings = new MonitorBuilderSettings(variable);
            if (wnd.ShowDialog() != true) return;

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = LoadMonitorDataCommand.MonitorFileFilter;
            if (dlg.ShowDialog(this.Window) != true) return;

            StringBuilder sb = new StringBuilder();
            // Names are grouped by element. For range 0 to 1 and ticked fields A and B, the file
            // lists A and B of element 0, then A and B of element 1.
            for (int i = start; i <= end; i++)
            {
                foreach (StructItem item in wnd.Settings.Items)
                {
                    if (item.Selected) sb.AppendLine(item.Item.ToVariable(i).Name);
                }
            }
            File.WriteAllText(dlg.FileName, sb.ToString());

            // Loading through the model replaces the monitored list with these names and remembers
            // the file as the last one used.
            this.Window.Model.LoadMonitorFile(dlg.FileName);
        }
    }
}
