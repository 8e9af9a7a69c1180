/*
 * Chooses a protocol by port: port 6001 gets PxProtocolPort6001, and any other port gets
 * PxDebuggerProtocolBase.
 */
namespace Velrazo.Debug.Protocols
{
    public class PxProtocolFactory
    {
        public static IPxDebuggerProtocol CreateProtocol(int port)
        {
            if (port == 6001)
            {
                return new PxProtocolPort6001();
            }

            return new PxDebuggerProtocolBase();
        }
    }
}
