/*
 * Builds memory read and write frames, sends them through an ICommManager and decodes the replies.
 * Every frame starts with a leading byte set per command, the command code, a zero byte, the
 * 32-bit address in little-endian order and the byte count; writes add the value bytes. A read
 * expects count plus one bytes with the value after the first byte, assembled little-endian; a
 * write counts any non-empty reply as success. All calls on an instance reuse the same buffers, so
 * they must not overlap.
 */
using System;
using Velrazo.Debug.Communication;

namespace Velrazo.Debug.Protocols
{
  public class PxProtocolPort6001 : IPxDebuggerProtocol
  {
    /// <summary>
    /// Frames are built in place here; the largest frame sent is 16 bytes.
    /// </summary>
    private byte[] BuffTx = new byte[1024];
    /// <summary>
    /// Replaced by each ReadData result; the initial array is never read.
    /// </summary>
    private byte[] BuffRx = new byte[1];

    public PxProtocolPort6001()
    {
    }

    public virtual PxDebuggerCode ReadByte(ICommManager comm, int addr, int page, out byte ret)
    {
      if (comm == null)
      {
        ret = 0;
        return PxDebuggerCode.NO_COMM;
      }

      byte len = 1;

      BuffTx[0] = 8;
      BuffTx[1] = (byte)PxDebuggerCommand.COM_READ;
      BuffTx[2] = 0;
      // Example: addr 0x12345 gives bytes 0x45, 0x23, 0x01, 0x00 in positions 3 to 6.
      BuffTx[3] = (byte)(addr);
      BuffTx[4] = (byte)(addr >> 8);
      BuffTx[5] = (byte)(addr >> 16);
      BuffTx[6] = (byte)(addr >> 24);
      BuffTx[7] = len;
      comm.WriteData(BuffTx, 8);

      ret = 0;
      BuffRx = comm.ReadData(len + 1); // Il primo byte è il checksum
      if (BuffRx == null) return PxDebuggerCode.TIMEOUT;
      // A null or empty reply means no answer; ret stays 0.
      if (BuffRx.Length == 0) return PxDebuggerCode.TIMEOUT;

      ret = BuffRx[1];

      return PxDebuggerCode.READ_OK;
    }

    public virtual PxDebuggerCode ReadUInt16(ICommManager comm, int addr, int page, out UInt16 ret)
    {
      if (comm == null)
      {
        ret = 0;
        return PxDebuggerCode.NO_COMM;
      }

      byte len = 2;

      BuffTx[0] = 8;
      BuffTx[1] = (byte)PxDebuggerCommand.COM_READ;
      BuffTx[2] = 0;
      BuffTx[3] = (byte)(addr);
      BuffTx[4] = (byte)(addr >> 8);
      BuffTx[5] = (byte)(addr >> 16);
      BuffTx[6] = (byte)(addr >> 24);
      BuffTx[7] = len;
      comm.WriteData(BuffTx, 8);

      ret = 0;
      BuffRx = comm.ReadData(len + 1); // Il primo byte è il checksum
      if (BuffRx == null) return PxDebuggerCode.TIMEOUT;
      if (BuffRx.Length == 0) return PxDebuggerCode.TIMEOUT;

      // Example: reply bytes 1 and 2 of 0x34 and 0x12 give 0x1234.
      ret = BuffRx[2];
      ret = (ushort)(ret << 8);
      ret = (ushort)(ret + BuffRx[1]);

      return PxDebuggerCode.READ_OK;
    }

    public virtual PxDebuggerCode ReadInt32(ICommManager comm, int addr, int page, out Int32 ret)
    {
      if (comm == null)
      {
        ret = 0;
        return PxDebuggerCode.NO_COMM;
      }

      byte len = 4;

      BuffTx[0] = 8;
      BuffTx[1] = (byte)PxDebuggerCommand.COM_READ;
      BuffTx[2] = 0;
      BuffTx[3] = (byte)(addr);
      BuffTx[4] = (byte)(addr >> 8);
      BuffTx[5] = (byte)(addr >> 16);
      BuffTx[6] = (byte)(addr >> 24);
      BuffTx[7] = len;
      comm.WriteData(BuffTx, 8);

      ret = 0;
      BuffRx = comm.ReadData(len + 1); // Il primo byte è il checksum
      if (BuffRx == null) return PxDebuggerCode.TIMEOUT;
      if (BuffRx.Length == 0) return PxDebuggerCode.TIMEOUT;

      // Bytes 1 to 4 are combined high to low, e.g. 0x78, 0x56, 0x34, 0x12 give 0x12345678; a top
      // byte of 0x80 or more wraps to a negative value, e.g. all 0xFF give -1.
      ret = BuffRx[4];
      ret = ret << 8;
      ret = ret + BuffRx[3];
      ret = ret << 8;
      ret = ret + BuffRx[2];
      ret = ret << 8;
      ret = ret + BuffRx[1];

      return PxDebuggerCode.READ_OK;
    }

    public virtual PxDebuggerCode ReadFloat(ICommManager comm, int addr, int page, out double ret)
    {
      if (comm == null)
      {
        ret = 0;
        return PxDebuggerCode.NO_COMM;
      }

      byte len = 8;

      BuffTx[0] = 8;
      BuffTx[1] = (byte)PxDebuggerCommand.COM_READ;
      BuffTx[2] = 0;
      BuffTx[3] = (byte)(addr);
      BuffTx[4] = (byte)(addr >> 8);
      BuffTx[5] = (byte)(addr >> 16);
      BuffTx[6] = (byte)(addr >> 24);
      BuffTx[7] = len;
      comm.WriteData(BuffTx, 8);

      ret = 0;
      BuffRx = comm.ReadData(len + 1); // Il primo byte è il checksum
      if (BuffRx == null) return PxDebuggerCode.TIMEOUT;
      if (BuffRx.Length == 0) return PxDebuggerCode.TIMEOUT;
      byte[] floatBuffRx = new byte[8];
      for (int i = 0; i < 8; i++)
      {
        floatBuffRx[i] = BuffRx[1 + i];
      }

      // BitConverter reads the eight bytes in the host's byte order, the same order in which
      // WriteFloat sends them.
      ret = BitConverter.ToDouble(floatBuffRx, 0);

      return PxDebuggerCode.READ_OK;
    }

    public virtual bool WriteByte(ICommManager comm, int addr, byte val)
    {
      if (comm == null) return false;

      byte len = 1;

      BuffTx[0] = 10;
      BuffTx[1] = (byte)PxDebuggerCommand.COM_WRITE;
      BuffTx[2] = 0;
      BuffTx[3] = (byte)(addr);
      BuffTx[4] = (byte)(addr >> 8);
      BuffTx[5] = (byte)(addr >> 16);
      BuffTx[6] = (byte)(addr >> 24);
      BuffTx[7] = len;
      BuffTx[8] = val;
      comm.WriteData(BuffTx, 9);

      // Only one reply byte is awaited; any non-empty reply counts as success.
      BuffRx = comm.ReadData(1); // Il primo byte è il checksum
      if (BuffRx == null) return false;
      if (BuffRx.Length == 0) return false;

      return true;
    }

    public virtual bool WriteUInt16(ICommManager comm, int addr, UInt16 val)
    {
      if (comm == null) return false;

      byte len = 2;

      BuffTx[0] = 10;
      BuffTx[1] = (byte)PxDebuggerCommand.COM_WRITE;
      BuffTx[2] = 0;
      BuffTx[3] = (byte)(addr);
      BuffTx[4] = (byte)(addr >> 8);
      BuffTx[5] = (byte)(addr >> 16);
      BuffTx[6] = (byte)(addr >> 24);
      BuffTx[7] = len;
      // Example: 0x1234 is sent as 0x34 then 0x12.
      BuffTx[8] = (byte)(val);
      BuffTx[9] = (byte)(val >> 8);
      comm.WriteData(BuffTx, 10);

      BuffRx = comm.ReadData(1); // Il primo byte è il checksum
      if (BuffRx == null) return false;
      if (BuffRx.Length == 0) return false;

      return true;
    }

    public virtual bool WriteInt32(ICommManager comm, int addr, Int32 val)
    {
      if (comm == null) return false;

      byte len = 4;

      BuffTx[0] = 12;
      BuffTx[1] = (byte)PxDebuggerCommand.COM_WRITE;
      BuffTx[2] = 0;
      BuffTx[3] = (byte)(addr);
      BuffTx[4] = (byte)(addr >> 8);
      BuffTx[5] = (byte)(addr >> 16);
      BuffTx[6] = (byte)(addr >> 24);
      BuffTx[7] = len;
      // Little-endian, e.g. 0x12345678 is sent as 0x78, 0x56, 0x34, 0x12.
      BuffTx[8] = (byte)(val);
      BuffTx[9] = (byte)(val >> 8);
      BuffTx[10] = (byte)(val >> 16);
      BuffTx[11] = (byte)(val >> 24);
      comm.WriteData(BuffTx, 12);

      BuffRx = comm.ReadData(1); // Il primo byte è il checksum
      if (BuffRx == null) return false;
      if (BuffRx.Length == 0) return false;

      return true;
    }

    public virtual bool WriteFloat(ICommManager comm, int addr, double val)
    {
      if (comm == null) return false;

      byte len = 8;
      byte[] valueBytes = BitConverter.GetBytes(val);


      BuffTx[0] = 15;
      BuffTx[1] = (byte)PxDebuggerCommand.COM_WRITE;
      BuffTx[2] = 0;
      BuffTx[3] = (byte)(addr);
      BuffTx[4] = (byte)(addr >> 8);
      BuffTx[5] = (byte)(addr >> 16);
      BuffTx[6] = (byte)(addr >> 24);
      BuffTx[7] = len;
      for (int i = 0; i < len; i++)
      {
        BuffTx[8 + i] = valueBytes[i];
      }
      // 16 bytes go out: the 8-byte header followed by the 8 value bytes.
      comm.WriteData(BuffTx, 16);

      BuffRx = comm.ReadData(1); // Il primo byte è il checksum
      if (BuffRx == null) return false;
      if (BuffRx.Length == 0) return false;

      return true;
    }
  }
}
