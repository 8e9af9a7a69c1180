/*
 * Holds the command objects that a window binds to, and creates each one only when its property is
 * first read. One MainWindow is supplied at construction and handed to every command, so all
 * fifteen commands act on that same window. Every property follows the same check-create-return
 * pattern: the backing field starts null, the first get builds the command, and each later get
 * returns that same stored instance. Nothing here runs a command; it only builds and caches the
 * objects.
 */
using System.Windows.Input;
using NgMonitor.View;
using NgMonitor.Commands;

namespace NgMonitor.ModelView
{
    public class NgMonitorCommandsManager
    {
        MainWindow _wnd;

        #region Commands
        /// <summary>
        /// Backing fields for the lazily built commands; each stays null until its property is
        /// first read and is never reset afterwards.
        /// </summary>
        ICommand _loadDefinitionFile;
        ICommand _loadMonitorData;
        ICommand _loadLastMonitorData;
        ICommand _saveMonitorData;
        ICommand _buildMonitorFile;
        ICommand _exitApplication;
        ICommand _addVariable;
        ICommand _removeVariable;
        ICommand _clearVariables;
        ICommand _connectDisconnect;
        ICommand _logData;
        ICommand _targetInfo;
        ICommand _settingsInfo;
        ICommand _showManual;
        ICommand _aboutInfo;
        #endregion

        #region Constructors

        /// <summary>
        /// The window is kept rather than used here, because commands are built later inside the
        /// getters; a null window is not checked and is passed on to every command as it is.
        /// </summary>
        public NgMonitorCommandsManager(MainWindow wnd)
        {
            _wnd = wnd;
        }
        #endregion

        #region Properties

        public ICommand LoadDefinitionFile
        {
            get
            {
                // First read builds the command with the stored window; any later read skips this
                // branch, so bindings that read the property twice get the same object, not a
                // second command.
                if (_loadDefinitionFile == null)
                {
                    _loadDefinitionFile = new LoadDefinitionsFileCommand(_wnd);
                }
                return _loadDefinitionFile;
            }
        }

        public ICommand LoadMonitorData
        {
            get
            {
                if (_loadMonitorData == null)
                {
                    _loadMonitorData = new LoadMonitorDataCommand(_wnd);
                }
                return _loadMonitorData;
            }
        }

        public ICommand LoadLastMonitorData
        {
            get
            {
                if (_loadLastMonitorData == null)
                {
                    _loadLastMonitorData = new LoadLastMonitorDataCommand(_wnd);
                }
                return _loadLastMonitorData;
            }
        }

        public ICommand SaveMonitorData
        {
            get
            {
                if (_saveMonitorData == null)
                {
                    _saveMonitorData = new SaveMonitorDataCommand(_wnd);
                }
                return _saveMonitorData;
            }
        }

        public ICommand BuildMonitorFile
        {
            get
            {
                if (_buildMonitorFile == null)
                {
                    _buildMonitorFile = new BuildMonitorFileCommand(_wnd);
                }
                return _buildMonitorFile;
            }
        }

        public ICommand ExitApplication
        {
            get
            {
                if (_exitApplication == null)
                {
                    _exitApplication = new ExitApplicationCommand(_wnd);
                }
                return _exitApplication;
            }
        }

        public ICommand AddVariable
        {
            get
            {
                if (_addVariable == null)
                {
                    _addVariable = new AddVariableCommand(_wnd);
                }
                return _addVariable;
            }
        }

        public ICommand RemoveVariable
        {
            get
            {
                if (_removeVariable == null)
                {
                    _removeVariable = new RemoveVariableCommand(_wnd);
                }
                return _removeVariable;
            }
        }

        public ICommand ClearVariables
        {
            get
            {
                if (_clearVariables == null)
                {
                    _clearVariables = new ClearVariablesCommand(_wnd);
                }
                return _clearVariables;
            }
        }

        public ICommand ConnectDisconnect
        {
            get
            {
                if (_connectDisconnect == null)
                {
                    _connectDisconnect = new ConnectDisconnectCommand(_wnd);
                }
                return _connectDisconnect;
            }
        }

        public ICommand LogData
        {
            get
            {
                if (_logData == null)
                {
                    _logData = new LogDataCommand(_wnd);
                }
                return _logData;
            }
        }

        public ICommand TargetInfo
        {
            get
            {
                if (_targetInfo == null)
                {
                    _targetInfo = new TargetInfoCommand(_wnd);
                }
                return _targetInfo;
            }
        }

        public ICommand SettingsInfo
        {
            get
            {
                if (_settingsInfo == null)
                {
                    _settingsInfo = new SettingsInfoCommand(_wnd);
                }
                return _settingsInfo;
            }
        }

        public ICommand ShowManual
        {
            get
            {
                if (_showManual == null)
                {
                    _showManual = new ShowManualCommand(_wnd);
                }
                return _showManual;
            }
        }

        public ICommand AboutInfo
        {
            get
            {
                if (_aboutInfo == null)
                {
                    _aboutInfo = new AboutInfoCommand(_wnd);
                }
                return _aboutInfo;
            }
        }
        #endregion
    }
}
