/*
 * Holds the link parameters passed to ICommManager.Connect: the serial manager reads CommPort,
 * Baudrate and Timeout, and the network manager reads IpAddress, IpPort and Timeout.
 */
namespace Velrazo.Debug.Communication
{
    public class ConnectionSettings
    {
        protected string _targetName = "";
        protected CommunicationType _connectionType;

        // General
        public ConnectionSettings()
        {
            // Only IpPort gets a default of 6001. Every other number starts at 0 and IpAddress
            // starts at null, which makes NetworkComm.Connect return false.
            this.IpPort = 6001;
        }

        public string TargetName
        {
            get
            {
                return _targetName;
            }
            set
            {
                // A null name is stored as an empty string, so TargetName never returns null.
                if (value == null)
                    _targetName = "";
                else
                    _targetName = value;
            }
        }

        public CommunicationType ConnectionType
        {
            get { return _connectionType; }
            set { _connectionType = value; }
        }

        public int BaseAddress { get; set; }

        public int CommPort { get; set; }

        public int Baudrate { get; set; }

        public string IpAddress { get; set; }

        public int IpPort { get; set; }

        public int Timeout { get; set; }

    }

}
