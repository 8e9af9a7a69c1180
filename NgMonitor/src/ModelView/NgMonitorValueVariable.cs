/*
 * Wraps one debugger variable for display and editing in a bound view. Its type and last read
 * value sit in a VariableValue. Read stores the value through the Value property, so
 * PropertyChanged fires and bindings refresh. Write sends a value without changing the stored one.
 */
using System.ComponentModel;
using Velrazo.Debug;
using Velrazo.Debug.Data;
using NgMonitor.Services;

namespace NgMonitor.ModelView
{
    /// <summary>
    /// Class for monitoring a global variable
    /// </summary>
    public class NgMonitorValueVariable : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the type and last read value, and is non-null from construction on.
        /// </summary>
        public VariableValue _value;

        public NgMonitorValueVariable()
            : this(null)
        {

        }

        /// <summary>
        /// Accepts null; the wrapper then reports "n/a" as its name, and Read and Write return
        /// without doing anything.
        /// </summary>
        public NgMonitorValueVariable(PxDebugVariable v)
        {
            this.Variable = v;
            this._value = new VariableValue();

            if (v != null) this._value.VarType = v.VarType;
            // Starts as an empty string, so a fresh row shows blank until the first Read.
            this._value.Value = "";
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Properties

        public PxDebugVariable Variable
        { get; set; }

        public string Name
        {
            get
            {
                if ( this.Variable == null ) return "n/a";
                return this.Variable.Name;
            }
        }

        public object Value
        {
            get { return this._value.Value; }
            set
            {
                this._value.Value = value;
                this.RaisePropertyChanged("Value");
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Reads the global variable's current value from the variable manager
        /// </summary>
        /// <param name="mng">the variable manager</param>
        public void Read(PxDebugger mng)
        {
            if ( mng == null ) return;
            if ( this.Variable == null ) return;

            // The mng argument only gates this call; the value comes from the debugger on
            // NgMonitorServices.Instance.
            this.Value = NgMonitorServices.Instance.Debugger.ReadVariableValue(this.Variable);
        }

        public void Write(PxDebugger mng, object val)
        {
            if ( mng == null ) return;
            if ( this.Variable == null ) return;

            // The stored Value is not updated here, so a bound view shows the new value only after
            // the next Read.
            NgMonitorServices.Instance.Debugger.WriteVariableValue(this.Variable, val);
        }

        #endregion

        #region [Protected Methods]
        protected void RaisePropertyChanged(string name)
        {
            if ( this.PropertyChanged != null )
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
