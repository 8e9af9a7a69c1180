/*
 * Connect and Disconnect report success without any device; reads return nothing and writes report
 * success without sending.
 */
namespace Velrazo.Debug.Communication
{
    public class VirtualComm : BaseComm
    {
        public VirtualComm()
        {
        }

        public override bool Connect(ConnectionSettings settings) { return true; }

        public override bool Disconnect() { return true; }

    }
}
