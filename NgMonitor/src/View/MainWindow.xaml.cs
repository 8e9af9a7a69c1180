/*
 * Code-behind for the main window that wires the commands manager, view model and lists together
 * during initialization. OnInitialized creates the commands manager and the model, and then
 * UpdateDataContext binds the global, monitor and status controls once a debugger exists. The
 * model's property changes drive the window title and a refresh of the monitor list. Selections in
 * the global list reach the model as item indexes, and closing the window stops an open
 * connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using NgMonitor.Services;
using NgMonitor.ModelView;
using Velrazo.Debug.Data;

namespace NgMonitor.View
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region [Protected Properties]
        /// <summary>
        /// Debugger settings taken in UpdateDataContext and used as the status grid's data context.
        /// </summary>
        private PxDebugSettings _settings;
        #endregion

        #region [Constructor]
        public MainWindow()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Properties
        public NgMonitorModelView Model
        { get; private set; }
        #endregion

        #region Protected methods
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // The manager is given this window, and the toolbar and menu bind to it.
            NgMonitorServices.Instance.MonitorCommands = new NgMonitorCommandsManager(this);

            toolMain.DataContext = menuMain.DataContext = NgMonitorServices.Instance.MonitorCommands;

            this.Model = new NgMonitorModelView();
            this.Model.Initialize();
            this.Model.Window = this;
            sysVarsPanel.DataContext = this.DataContext = this.Model;
            this.Model.PropertyChanged += Model_PropertyChanged;
            // do this after creation of Model
            this.UpdateDataContext();
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsHexadecimal")
            {
                if (!this.Model.IsConnected)
                {
                    // Clearing and reassigning ItemsSource makes the list regenerate its rows, so
                    // values redraw in the new number format; while connected this step does not
                    // run.
                    this.lvMonitor.ItemsSource = null;
                    this.lvMonitor.ItemsSource = this.Model.MonitorVariables;
                }
            }
            else if (e.PropertyName == "Filename")
            {
                string title = "NgMonitor";
                // For example, a Filename of plant.cfg gives the title "NgMonitor - plant.cfg",
                // while an empty name leaves just "NgMonitor".
                if (!string.IsNullOrEmpty(this.Model.Filename))     title += " - " + this.Model.Filename;
                this.Title = title;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (this.Model.IsConnected) this.Model.StopConnection();
        }

        #endregion

        #region [Private Events]
        private void tbFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.Model.Filter = this.tbFilter.Text;
        }
        #endregion

        #region [Public Commands]
        public void AddSelectedVariableToMonitor()
        {
            List<int> selectedVars = new List<int>();

            foreach (object v in this.lvGlobal.SelectedItems)
            {
                // Positions are taken within lvGlobal.Items, which is bound to the filtered
                // collection, so they index the filtered view rather than the full variable list.
                int index = this.lvGlobal.Items.IndexOf(v);
                selectedVars.Add(index);
            }

            this.Model.AddVariablesToMonitor(selectedVars.ToArray());

        }

        public void RemoveSelectedVariableFromMonitor()
        {
            int selIndex = this.lvMonitor.SelectedIndex;
            if (selIndex < 0) return;

            this.Model.RemoveVariable(this.lvMonitor.SelectedIndex);

            if (this.lvMonitor.Items.Count == 0) return;
            // Keeps the selection at the same position: removing the last of three rows (index 2)
            // leaves two rows, so the selection moves to index 1.
            if (selIndex >= this.lvMonitor.Items.Count) selIndex--;
            this.lvMonitor.SelectedIndex = selIndex;
        }
        #endregion

        private void lvGlobal_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.AddSelectedVariableToMonitor();
        }

        internal void UpdateDataContext()
        {
            // With no debugger, nothing is bound here, so the lists get no items source from this
            // call.
            if (NgMonitorServices.Instance.Debugger == null) return;

            // set up view model
            this.DataContext = this.Model;
            _settings = NgMonitorServices.Instance.Debugger.Settings;

            // set up GUI bindings
            lvGlobal.ItemsSource = this.Model.FilteredVariablesCollection;
            lvMonitor.ItemsSource = this.Model.MonitorVariables;
            tbFilter.DataContext = this.Model;
            cbShowHex.DataContext = this.Model;
            grStatus.DataContext = _settings;
            lbConnectionState.DataContext = this.Model;
        }
    }
}
