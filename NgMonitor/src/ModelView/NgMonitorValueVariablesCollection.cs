/*
 * A bindable list of monitored variables whose names can be saved to a text file one per line.
 * Reading a file back only returns its lines; it does not add them to the list.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Text;


namespace NgMonitor.ModelView
{
    public class NgMonitorValueVariablesCollection : ObservableCollection<NgMonitorValueVariable>
    {
        #region Public Methods

        /// <summary>
        /// Compares case-insensitively, so "Speed" matches a stored "speed".
        /// </summary>
        public bool Contains(string name)
        {
            foreach (NgMonitorValueVariable v in this)
            {
                if (string.Compare(name, v.Name, true) == 0) return true;
            }
            return false;
        }
        /// <summary>
        /// Returns null both for a missing file and for a read that throws, so callers cannot tell
        /// the two apart.
        /// </summary>
        public string[] Load(string filename)
        {
            if (!File.Exists(filename))
            {
                return null;
            }

            string[] lines = null;
            try
            {
                lines = File.ReadAllLines(filename);
            }
            catch
            {
                lines = null;
            }
            return lines;
        }

        public void Save(string filename)
        {
            StringBuilder sb = new StringBuilder();
            foreach (NgMonitorValueVariable v in this)
            {
                sb.AppendLine(v.Name);
            }
            File.WriteAllText(filename, sb.ToString());
        }
        #endregion
    }
}
