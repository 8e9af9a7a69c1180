/*
 * Contract for a byte link: connect with settings, disconnect, send a buffer, read a fixed-size
 * block and report the last error.
 */
namespace Velrazo.Debug.Communication
{
    public interface ICommManager
    {
        string ErrorMessage { get; }

        bool Connect(ConnectionSettings settings);

        bool Disconnect();

        bool WriteData(byte[] buff, int len);

        byte[] ReadData(int numBytes);

    }
}
