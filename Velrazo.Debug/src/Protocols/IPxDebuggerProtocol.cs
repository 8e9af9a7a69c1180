/*
 * Reads and writes target memory through a given ICommManager at four widths: byte, 16-bit, 32-bit
 * and floating point. Reads take an address and a page, return a PxDebuggerCode and give the value
 * in an out parameter. Writes take only an address and report success as a bool.
 */
namespace Velrazo.Debug.Protocols
{
    using System;
    using Communication;

    public interface IPxDebuggerProtocol
    {
        PxDebuggerCode ReadByte(ICommManager comm, int addr, int page, out byte ret);
        PxDebuggerCode ReadUInt16(ICommManager comm, int addr, int page, out UInt16 ret);
        PxDebuggerCode ReadInt32(ICommManager comm, int addr, int page, out Int32 ret);
        PxDebuggerCode ReadFloat(ICommManager comm, int addr, int page, out Double ret);

        bool WriteByte(ICommManager comm, int addr, byte val);
        bool WriteUInt16(ICommManager comm, int addr, UInt16 val);
        bool WriteInt32(ICommManager comm, int addr, Int32 val);
        bool WriteFloat(ICommManager comm, int addr, double val);
    }
}
