/*
 * Carries bytes to the target over a serial port set to 8 data bits, no parity, one stop bit, no
 * handshake, and DTR and RTS low. Connect builds and opens the port from the settings, and
 * WriteData writes a buffer. ReadData polls until the requested count is waiting, then reads it
 * into a 1024-byte field buffer. Failures become false or an empty array, with the exception text
 * in ErrorMessage.
 */
namespace Velrazo.Debug.Communication
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;

    public class SerialComm : BaseComm
    {
        private SerialPort _comm;
        private byte[] data = new byte[1024];

        public SerialComm()
        {
        }

        public override bool Connect(ConnectionSettings settings)
        {
            // An already open port is kept and the new settings are ignored; a closed port object
            // is dropped and rebuilt.
            if (_comm != null)
            {
                if (_comm.IsOpen == true)
                    return true;
                _comm = null;
            }

            bool ret = true;
            try
            {
                _comm = new SerialPort();
                // CommPort is a bare number, so 3 gives the port name COM3.
                _comm.PortName = "COM" + settings.CommPort;
                _comm.BaudRate = settings.Baudrate;
                _comm.DataBits = 8;
                _comm.Parity = Parity.None;
                _comm.StopBits = StopBits.One;
                _comm.DtrEnable = false;
                _comm.RtsEnable = false;
                _comm.Handshake = Handshake.None;
                _comm.ReadTimeout = settings.Timeout;
                _comm.WriteTimeout = settings.Timeout;
                _comm.Open();
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                _comm = null;
                ret = false;
            }
            return ret;
        }

        public override bool Disconnect()
        {
            if (_comm != null)
            {
                // A port that is already closed returns early and keeps its object, so IsConnected
                // stays true until the next Connect replaces it.
                if (_comm.IsOpen == false)
                    return true;
                _comm.Close();
            }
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
            if (IsConnected == false)
                return ret.ToArray();
            try
            {
                if (this._comm == null)
                {
                    ret.Clear();
                    return ret.ToArray();
                }

                // Busy-waits on BytesToRead. For example, with Timeout 500 and numBytes 4, if only
                // 3 bytes arrive the loop gives up after just over 500 ms, and those bytes stay
                // queued in the port for the next read.
                DateTime startTime = DateTime.Now;
                do
                {
                    if ((DateTime.Now - startTime).TotalMilliseconds > _comm.ReadTimeout)
                    {
                        ret.Clear();
                        return ret.ToArray();
                    }

                } while (_comm.BytesToRead < numBytes);

                // A count above 1024 makes Read throw on the buffer size, and a short read yields
                // an empty result, so only a full block is ever returned.
                int len = _comm.Read(data, 0, numBytes);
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
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                ret.Clear();
            }
            return ret.ToArray();
        }

        public override bool WriteData(byte[] buff, int len)
        {
            if (IsConnected == false)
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
                    // Write blocks until the data is sent or WriteTimeout expires; a timeout
                    // throws and gives false.
                    this._comm.Write(buff, 0, len);
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                ret = false;
            }
            return ret;
        }
    }
}
