/*
 * Holds the main window's monitor state and acts as the debugger's provider. Initialize takes the
 * debugger from NgMonitorServices, registers this object as its provider and creates fresh lists,
 * so it has to run before Filter or the list methods are used. The UI thread adds, removes and
 * loads monitored variables under _syncRoot. The poll thread takes a snapshot of them under the
 * same lock and reads their values outside it. Monitor files are plain lists of variable names,
 * and the last one loaded or saved is kept in the user settings.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using Velrazo.Debug;
using Velrazo.Debug.Data;
using Velrazo.Debug.LogData;
using NgMonitor.Properties;
using NgMonitor.Services;
using NgMonitor.View;

namespace NgMonitor.ModelView
{
    /// <summary>
    /// The main window's model, and the poll thread's provider: the debugger calls
    /// ReadSystemVariablesValues and ReadVariablesValues on its own thread while connected.
    /// </summary>
    public class NgMonitorModelView : INotifyPropertyChanged, IPxDebuggerProvider
    {
        #region [Private Fields]
        /// <summary>
        /// Guards MonitorVariables between the UI thread, which edits it, and the poll thread.
        /// </summary>
        private readonly object _syncRoot = new object();
        /// <summary>
        /// The text the variable list is narrowed to. It is never null, because the setter maps
        /// null to an empty string.
        /// </summary>
        private string _filter = "";
        private string _filename;
        private bool _isHexadecimal;
        private double _cycleTime;
        private double _cycleTimePercent;
        #endregion

        #region [Constructor]
        public NgMonitorModelView()
        {
            // A fixed "." decimal separator, so numbers formatted with NI look the same whatever
            // the user's culture.
            this.NI = new NumberFormatInfo();
            this.NI.NumberDecimalSeparator = ".";
        }
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Properties
        /// <summary>
        /// Static, so one display choice is shared by every instance; the IsHexadecimal setter
        /// keeps it in step.
        /// </summary>
        public static bool ShowHexadecimalValue { get; set; }

        public MainWindow Window { get; set; }

        public NgMonitorValueVariablesCollection MonitorVariables { get; private set; }

        public ObservableCollection<PxDebugVariable> FilteredVariablesCollection { get; private set; }

        public string Filter
        {
            get { return this._filter; }
            set
            {
                // Null is stored as empty text, which matches every name, because IndexOf with an
                // empty string returns 0.
                this._filter = value ?? "";
                // The list is rebuilt at once and no PropertyChanged is raised, because the
                // observable collection notifies the view itself. FilteredVariablesCollection must
                // already exist, so Initialize has to run first.
                this.UpdateFilteredVariables();
            }
        }

        public string Filename
        {
            get { return this._filename; }
            set
            {
                this._filename = value;
                this.RaisePropertyChanged("Filename");
            }
        }

        public bool IsHexadecimal
        {
            get { return this._isHexadecimal; }
            set
            {
                this._isHexadecimal = value;
                ShowHexadecimalValue = value;
                this.RaisePropertyChanged("IsHexadecimal");
            }
        }

        public bool IsConnected
        {
            // False while no debugger is set, that is, before Initialize runs or when the services
            // hold no debugger.
            get { return this.Debugger != null && this.Debugger.IsConnected; }
        }

        public string ConnectionState
        {
            get
            {
                if (!this.IsConnected) return "Not connected";
                // For example, TargetName X and ConnectionType ETHERNET give "Connected to X
                // (ETHERNET)".
                return "Connected to " + this.Debugger.Settings.TargetName + " (" + this.Debugger.Settings.ConnectionType + ")";
            }
        }

        /// <summary>
        /// The cycle time variable in seconds, for the system variables panel.
        /// </summary>
        public double CycleTime
        {
            get { return this._cycleTime; }
            // Only ReadSystemVariablesValues sets this, on the poll thread, so PropertyChanged for
            // it is raised on that thread as well.
            private set
            {
                this._cycleTime = value;
                this.RaisePropertyChanged("CycleTime");
            }
        }

        /// <summary>
        /// The cycle time variable as percent of the Tau setting.
        /// </summary>
        public double CycleTimePercent
        {
            get { return this._cycleTimePercent; }
            // Set together with CycleTime from the same tick count.
            private set
            {
                this._cycleTimePercent = value;
                this.RaisePropertyChanged("CycleTimePercent");
            }
        }

        public NumberFormatInfo NI { get; private set; }

        public PxLogDataManager Logger
        {
            // Read from the services on every access rather than kept in a field.
            get { return NgMonitorServices.Instance.Logger; }
        }

        /// <summary>
        /// Set only by Initialize. It may be null, and the methods that use it check for that.
        /// </summary>
        private PxDebugger Debugger { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Starts new lists for the current debugger, which may be null, and becomes its provider.
        /// </summary>
        public void Initialize()
        {
            this.Debugger = NgMonitorServices.Instance.Debugger;
            // Becoming the provider is what makes the poll thread call back into this object.
            if (this.Debugger != null) this.Debugger.Provider = this;

            // The collection is replaced under the lock because the poll thread may be copying the
            // old one at this moment.
            lock (this._syncRoot)
            {
                this.MonitorVariables = new NgMonitorValueVariablesCollection();
            }
            // This is a new collection object, not a cleared one, so bindings to the old one must
            // be renewed. LoadDefinitionsFileCommand calls UpdateDataContext after Initialize for
            // this reason.
            this.FilteredVariablesCollection = new ObservableCollection<PxDebugVariable>();
            this.UpdateFilteredVariables();
            this.RaisePropertyChanged("ConnectionState");
        }

        public void StartConnection()
        {
            if (this.Debugger == null) return;
            // On failure the reason is logged. The state text is refreshed either way, and after a
            // failure it still reads "Not connected".
            if (!this.Debugger.Connect())
            {
                this.Logger.Log(PxDebugLogState.Error, "Connection failed: " + this.Debugger.ErrorMessage, true);
            }
            this.RaisePropertyChanged("ConnectionState");
        }

        public void StopConnection()
        {
            if (this.Debugger == null) return;
            this.Debugger.Disconnect();
            this.RaisePropertyChanged("ConnectionState");
        }

        /// <summary>
        /// Adds the variables at these positions of the filtered list. For a vector the user picks
        /// the element range, and the elements are added by name.
        /// </summary>
        public void AddVariablesToMonitor(int[] indexes)
        {
            if (this.Debugger == null) return;

            // The indexes point into the filtered list, so they are valid only while Filter is
            // unchanged. Indexes out of range are skipped.
            foreach (int index in indexes)
            {
                if (index < 0 || index >= this.FilteredVariablesCollection.Count) continue;
                PxDebugVariable v = this.FilteredVariablesCollection[index];

                if (!v.IsVector)
                {
                    this.AddVariable(v);
                    continue;
                }

                int start, end;
                if (!this.AskVectorRange(v, out start, out end)) continue;

                // If the user enters a start greater than the end, the loop adds nothing.
                for (int i = start; i <= end; i++)
                {
                    // Element names are built as Name(i): a vector V with range 1 to 2 adds V(1)
                    // and V(2). A name the project lacks gives null, which AddVariable ignores.
                    this.AddVariable(this.Debugger.ProjectVariables.FindFromName(v.Name + "(" + i + ")"));
                }
            }
        }

        /// <summary>
        /// Asks the user for a range of the vector's elements, all of them by default; false when
        /// the dialog is cancelled.
        /// </summary>
        public bool AskVectorRange(PxDebugVariable v, out int start, out int end)
        {
            // The default range covers the whole vector, for example 0 to 3 when VectorSize is 4.
            VectorDimWindow dlg = new VectorDimWindow();
            dlg.Owner = this.Window;
            dlg.Start = 0;
            dlg.End = v.VectorSize - 1;
            bool ok = dlg.ShowDialog() == true;
            // The out values are set from the dialog even when it is cancelled; callers decide by
            // the return value.
            start = dlg.Start;
            end = dlg.End;
            return ok;
        }

        public void RemoveVariable(int index)
        {
            lock (this._syncRoot)
            {
                // The range check runs inside the lock, together with the removal, so both use the
                // same count.
                if (index < 0 || index >= this.MonitorVariables.Count) return;
                this.MonitorVariables.RemoveAt(index);
            }
        }

        public void ClearVariables()
        {
            lock (this._syncRoot)
            {
                this.MonitorVariables.Clear();
            }
        }

        /// <summary>
        /// Replaces the monitored variables with the names of the file, one per line; unknown
        /// names are skipped.
        /// </summary>
        public void LoadMonitorFile(string filename)
        {
            if (this.Debugger == null) return;

            // A null result is treated as an unreadable file: the error is logged and the current
            // list stays as it is.
            string[] names = this.MonitorVariables.Load(filename);
            if (names == null)
            {
                this.Logger.Log(PxDebugLogState.Error, "Cannot read the monitor file " + filename, true);
                return;
            }

            // The list is cleared only after a successful read. A name repeated in the file is
            // added once, because AddVariable skips names already present.
            this.ClearVariables();
            foreach (string name in names)
            {
                this.AddVariable(this.Debugger.ProjectVariables.FindFromName(name));
            }
            // The file is remembered even when some of its names were unknown and skipped.
            this.RememberFile(filename);
        }

        public void SaveMonitorFile(string filename)
        {
            try
            {
                // Saved under the lock, so the list cannot change while it is being written.
                lock (this._syncRoot)
                {
                    this.MonitorVariables.Save(filename);
                }
                // Reached only when Save returns normally. A failed save is logged and leaves the
                // last-file setting unchanged.
                this.RememberFile(filename);
            }
            catch (Exception ex)
            {
                this.Logger.Log(PxDebugLogState.Error, ex.Message, true);
            }
        }

        public void ReadVariablesValues()
        {
            NgMonitorValueVariable[] vars;
            // Only the copy happens under the lock; the board reads below run outside it, so UI
            // edits wait only for the copy. A variable removed in the meantime is still read once
            // in this pass.
            lock (this._syncRoot)
            {
                vars = new NgMonitorValueVariable[this.MonitorVariables.Count];
                this.MonitorVariables.CopyTo(vars, 0);
            }

            foreach (NgMonitorValueVariable v in vars)
            {
                v.Read(this.Debugger);
            }
        }

        public void ReadSystemVariablesValues()
        {
            if (this.Debugger == null) return;

            // The variable is looked up by the name from the settings on every poll. An unknown
            // name gives null, and reading null returns "n/a", so that case also ends at the check
            // below.
            PxDebugVariable v = this.Debugger.ProjectVariables.FindFromName(this.Debugger.Settings.CycleTimeVariable);
            object val = this.Debugger.ReadVariableValue(v);
            // A failed read gives the string "n/a".
            if (val is string) return;

            // Any value that is not a string is taken as a tick count and converted by
            // PxDebugSystemUtility into seconds and into a percentage.
            double ticks = Convert.ToDouble(val);
            this.CycleTime = PxDebugSystemUtility.CalculateTime(ticks, this.Debugger);
            this.CycleTimePercent = PxDebugSystemUtility.CalculatePercTime(ticks, this.Debugger);
        }
        #endregion

        #region [Private Methods]
        private void AddVariable(PxDebugVariable v)
        {
            // Null comes from unknown names in the lookups above and is ignored here.
            if (v == null) return;
            lock (this._syncRoot)
            {
                // Duplicates are detected by name, so adding V(2) twice keeps a single entry.
                if (this.MonitorVariables.Contains(v.Name)) return;
                this.MonitorVariables.Add(new NgMonitorValueVariable(v));
            }
        }

        private void UpdateFilteredVariables()
        {
            // The list is cleared before the null check, so without a debugger it ends up empty.
            this.FilteredVariablesCollection.Clear();
            if (this.Debugger == null) return;

            foreach (PxDebugVariable v in this.Debugger.ProjectVariables)
            {
                // A case-insensitive substring match: the filter "cycle" matches TCYCLE.
                if (v.Name.IndexOf(this._filter, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    this.FilteredVariablesCollection.Add(v);
                }
            }
        }

        private void RememberFile(string filename)
        {
            // Raises the Filename change for the window, then saves the path in the user settings
            // so LoadLastMonitorDataCommand can reopen it in a later session.
            this.Filename = filename;
            Settings.Default.LastMonitorFile = filename;
            Settings.Default.Save();
        }

        protected void RaisePropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
