/*
 * Carries bytes to the target over one IPv4 TCP socket. Connect opens the socket from the
 * settings' address, port and timeout. WriteData sends a buffer, and ReadData collects an exact
 * byte count in a 1024-byte field buffer before copying it out. IsConnected only checks that a
 * socket object exists. Disconnect closes the socket and clears the field. Failures become a false
 * or empty result, with the exception text in ErrorMessage.
 */
namespace Velrazo.Debug.Communication
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;

    public class NetworkComm : BaseComm
    {
        private Socket _comm;
        private byte[] data = new byte[1024];

        public NetworkComm()
        {
        }

        public override bool Connect(ConnectionSettings settings)
        {
            bool ret = true;
            this.ErrorMessage = "";
            try
            {
                // A missing address returns false with no socket created and ErrorMessage left
                // empty.
                if (settings.IpAddress == null)
                    return false;
                _comm = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IPEndPoint ip = new IPEndPoint(IPAddress.Parse(settings.IpAddress), settings.IpPort);
                // A Timeout of 0 leaves both socket timeouts unlimited, so Receive and Send can
                // block indefinitely.
                _comm.ReceiveTimeout = settings.Timeout;
                _comm.SendTimeout = settings.Timeout;
                _comm.Connect(ip);
                
            }
            catch(Exception ex)
            {
                // A malformed address, a refused connection or a timeout ends up here. The
                // half-made socket is closed and cleared so IsConnected reports false.
                if (_comm != null)
                    _comm.Close();
                _comm = null;
                ErrorMessage = ex.Message;
                ret = false;
            }
            return ret;
        }

        public override bool Disconnect()
        {
            if(_comm == null)
                return true;
            _comm.Close();
            _comm = null;
            return true;
        }

        public override bool IsConnected 
        {
            get
            {
                return _comm != null;
            }
        }

        public override byte[] ReadData(int numBytes)
        {
            List<byte> ret = new List<byte>();
            if(IsConnected == false)
                return ret.ToArray();
            try
            {
                if(this._comm == null)
                {
                    ret.Clear();
                    return ret.ToArray();
                }

                // The buffer holds 1024 bytes, so a larger numBytes throws and gives an empty
                // result. An answer may arrive in pieces, so Receive is called until it is whole
                // or the peer closes.
                int len = 0;
                int got;
                // Example with numBytes 8: a first Receive of 5 bytes and a second of 3 bring len
                // to 8. If the peer closes after the first 5, Receive returns 0 and the loop stops
                // short.
                while (len < numBytes && (got = _comm.Receive(data, len, numBytes - len, SocketFlags.None)) > 0)
                    len += got;
                // Only a complete block is returned; a short one yields an empty array, the same
                // result callers see on any failure.
                if (len == numBytes)
                {
                    for (int i = 0; i < len; i++)
                    {
                        ret.Add(data[i]);
                    }
                        
                }
                else
                    ret.Clear();
                                
            }
            catch(Exception ex)
            {
                // A receive timeout arrives here as a SocketException.
                ErrorMessage = ex.Message;
                ret.Clear();
            }
            return ret.ToArray();
        }

		public override bool WriteData(byte[] buff, int len)
		{
			if(IsConnected == false)
				return false;
			bool ret = true;
            ErrorMessage = "";
            try
            {
                if (this._comm == null)
                {
                    ret = false;
                }
                else
                {
                    // Sends the first len bytes of buff. A len larger than buff throws, and the
                    // method then returns false.
                    this._comm.Send(buff, len, SocketFlags.None);
                }
            }
            catch(Exception ex)
            {
                ErrorMessage = ex.Message;
                ret = false;
            }
			return ret;
		}
    }
}
