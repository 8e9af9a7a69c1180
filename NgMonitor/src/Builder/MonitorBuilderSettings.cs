using System.Collections.ObjectModel;
using Velrazo.Debug.Data;

namespace NgMonitor.Builder
{
    /// <summary>
    /// What BuildDataWindow edits: the fields of one structure variable, each with a selection flag.
    /// </summary>
    public class MonitorBuilderSettings
    {
        public MonitorBuilderSettings(PxDebugVariable variable)
        {
            this.Items = new ObservableCollection<StructItem>();
            foreach (PxDebugStructItem item in variable.Items)
            {
                this.Items.Add(new StructItem(item));
            }
        }

        public ObservableCollection<StructItem> Items { get; private set; }
    }
}
