/*
 * Builds a new communication manager for a link type, given either as an enum value or by its
 * name, and returns null for any type it does not know.
 */
namespace Velrazo.Debug.Communication
{
    using System;

    public class CommManagerFactory
    {
        public static ICommManager CreateManager(string ct)
        {
            try
            {
                // Enum.Parse is case-sensitive and also accepts a number, so "100" gives VIRTUAL
                // while "5" gives an undefined value that the switch maps to null. Null or unknown
                // text throws, and the empty catch turns that into null.
                CommunicationType commType = (CommunicationType)Enum.Parse(typeof(CommunicationType), ct);
                return CreateManager(commType);
            }
            catch
            {
            }
            return null;
        }

        public static ICommManager CreateManager(CommunicationType ct)
        {
            switch (ct)
            {
                case CommunicationType.SERIAL: return new SerialComm();
                case CommunicationType.ETHERNET: return new NetworkComm();
                case CommunicationType.VIRTUAL: return new VirtualComm();
            }
            return null;
        }
    }
}
