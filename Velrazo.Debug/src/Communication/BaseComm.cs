/*
 * Supplies a do-nothing ICommManager that the serial, network and virtual managers derive from and
 * override. Connect, Disconnect and IsConnected report false, WriteData reports success without
 * sending anything, and ReadData returns an empty array. ErrorMessage can be set only from derived
 * classes.
 */
namespace Velrazo.Debug.Communication
{
    using System;
    using System.Collections.Generic;
    using System.Net.Sockets;
    using System.IO.Ports;

    public class BaseComm : ICommManager
    {
        public BaseComm()
        {
        }

        public String ErrorMessage { get; protected set; }

        public virtual bool Connect(ConnectionSettings settings) { return false; }

        public virtual bool Disconnect() { return false; }

        public virtual bool IsConnected { get { return false; } }

        public virtual bool WriteData(byte[] buff, int len)
        {
            return true;
        }

        public virtual byte[] ReadData(int numBytes)
        {
            List<byte> ret = new List<byte>();
            return ret.ToArray();
        }
    }
}
