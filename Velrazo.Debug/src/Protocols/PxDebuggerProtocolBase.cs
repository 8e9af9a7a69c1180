/*
 * Builds the request frames a debugger sends to read or write board memory, and decodes the
 * replies. Each method writes an eight-byte header into the per-instance BuffTx, appends any
 * payload and passes the frame to the ICommManager's WriteData. Reads then call ReadData for
 * exactly the requested byte count and turn those bytes into the result. The header holds a
 * command byte, a zero byte, the byte count in two bytes and the address in four, each least
 * significant byte first. BuffTx and BuffRx are shared by every call on an instance, so calls must
 * not overlap; PxDebugger makes each call under one lock.
 */
namespace Velrazo.Debug.Protocols
{
    using System;
    using Velrazo.Debug.Communication;

    public class PxDebuggerProtocolBase : IPxDebuggerProtocol
    {
        //=========================
        /// <summary>
        /// Buffer di scrittura.
        /// </summary>
        private byte[] BuffTx = new byte[1024];

        /// <summary>
        /// Buffer di lettura.
        /// </summary>
        private byte[] BuffRx = new byte[1];

        //=====================
        /// <summary>
        /// Costruttore.
        /// </summary>
        public PxDebuggerProtocolBase()
        {
        }

        //=====================
        /// <summary>
        /// Lettura di un byte.
        /// </summary>
        /// <param name="comm"></param>
        /// <param name="addr"></param>
        /// <param name="ret"></param>
        /// <returns></returns>
        public virtual PxDebuggerCode ReadByte(ICommManager comm, int addr, int page, out byte ret)
        {
            // With no comm nothing is sent: ret is 0 and the code is NO_COMM. Every read method in
            // this class opens the same way.
            if (comm == null)
            {
                ret = 0;
                return PxDebuggerCode.NO_COMM;
            }

            // iLen goes both into the header and into ReadData, so the reply is expected to hold
            // exactly the requested byte count.
            int iLen = 1;

            // Header example: iLen 1 and addr 0x00012345 give bytes 2 to 7 as 01 00 45 23 01 00.
            // This one-byte read sends the same command as the 16- and 32-bit reads, so their
            // frames differ only in the length bytes.
            this.BuffTx[0] = (byte)PxDebuggerCommand.IDREADINT32MEMORY; // cerco di leggere
            this.BuffTx[1] = 0x00;
            this.BuffTx[2] = (byte)iLen;
            this.BuffTx[3] = (byte)(iLen >> 8);
            this.BuffTx[4] = (byte)(addr);
            this.BuffTx[5] = (byte)(addr >> 8);
            this.BuffTx[6] = (byte)(addr >> 16);
            this.BuffTx[7] = (byte)(addr >> 24);

            // segnalo di aspettarmi una risposta
            comm.WriteData(this.BuffTx, 8);

            // leggo la risposta
            ret = 0;

            // BuffRx is replaced by the array ReadData returns rather than filled, so its size is
            // whatever the manager hands back.
            this.BuffRx = comm.ReadData(iLen);

            // A null or an empty reply is reported as TIMEOUT, with ret left at 0. The same two
            // checks guard every read in this class.
            if (this.BuffRx == null)
            {
                return PxDebuggerCode.TIMEOUT;
            }

            if (this.BuffRx.Length == 0)
            {
                return PxDebuggerCode.TIMEOUT;
            }

            // ret is 0 at this point, so the addition just stores the single reply byte.
            ret += this.BuffRx[0];
            return PxDebuggerCode.READ_OK;
        }

        //=====================
        /// <summary>
        /// Lettura di un short.
        /// </summary>
        /// <param name="comm"></param>
        /// <param name="addr"></param>
        /// <param name="ret"></param>
        /// <returns></returns>
        public virtual PxDebuggerCode ReadUInt16(ICommManager comm, int addr, int page, out ushort ret)
        {
            if (comm == null)
            {
                ret = 0;
                return PxDebuggerCode.NO_COMM;
            }

            int iLen = 2;

            this.BuffTx[0] = (byte)PxDebuggerCommand.IDREADINT32MEMORY; // cerco di leggere
            this.BuffTx[1] = 0x00; // cerco di leggere
            this.BuffTx[2] = (byte)iLen; // 2 locazioni
            this.BuffTx[3] = (byte)(iLen >> 8);
            this.BuffTx[4] = (byte)(addr);
            this.BuffTx[5] = (byte)(addr >> 8);
            this.BuffTx[6] = (byte)(addr >> 16);
            this.BuffTx[7] = (byte)(addr >> 24);

            // segnalo di aspettarmi una risposta
            comm.WriteData(this.BuffTx, 8);

            // leggo la risposta
            ret = 0;

            this.BuffRx = comm.ReadData(iLen);

            if (this.BuffRx == null)
            {
                return PxDebuggerCode.TIMEOUT;
            }

            if (this.BuffRx.Length == 0)
            {
                return PxDebuggerCode.TIMEOUT;
            }

            // The reply is taken least significant byte first: byte 1 is shifted into the high
            // half and byte 0 is added, so reply bytes 34 12 give 0x1234.
            ret += this.BuffRx[1];
            ret = (ushort)(ret << 8);
            ret += this.BuffRx[0];

            return PxDebuggerCode.READ_OK;
        }

        //=====================
        /// <summary>
        /// Lettura di un int.
        /// </summary>
        /// <param name="comm"></param>
        /// <param name="addr"></param>
        /// <param name="ret"></param>
        /// <returns></returns>
        public virtual PxDebuggerCode ReadInt32(ICommManager comm, int addr, int page, out int ret)
        {
            if (comm == null)
            {
                ret = 0;
                return PxDebuggerCode.NO_COMM;
            }

            int iLen = 4;

            this.BuffTx[0] = (byte)PxDebuggerCommand.IDREADINT32MEMORY; // cerco di leggere
            this.BuffTx[1] = 0x00; // cerco di leggere
            this.BuffTx[2] = (byte)iLen; // 4 locazioni
            this.BuffTx[3] = (byte)(iLen >> 8);
            this.BuffTx[4] = (byte)(addr);
            this.BuffTx[5] = (byte)(addr >> 8);
            this.BuffTx[6] = (byte)(addr >> 16);
            this.BuffTx[7] = (byte)(addr >> 24);

            // segnalo di aspettarmi una risposta
            comm.WriteData(this.BuffTx, 8);

            // leggo la risposta
            ret = 0;
            this.BuffRx = comm.ReadData(iLen);

            if (this.BuffRx == null)
            {
                return PxDebuggerCode.TIMEOUT;
            }

            if (this.BuffRx.Length == 0)
            {
                return PxDebuggerCode.TIMEOUT;
            }

            // The four bytes are assembled from index 3 down to index 0, so a reply 78 56 34 12
            // gives 0x12345678. A byte 3 of 0x80 or more ends up in the sign bit, and the result
            // is then negative.
            ret = this.BuffRx[3];
            ret = ret << 8;
            ret += this.BuffRx[2];
            ret = ret << 8;
            ret += this.BuffRx[1];
            ret = ret << 8;
            ret += this.BuffRx[0];
            return PxDebuggerCode.READ_OK;
        }

        //=====================
        /// <summary>
        /// Lettura di un float.
        /// </summary>
        /// <param name="comm"></param>
        /// <param name="addr"></param>
        /// <param name="ret"></param>
        /// <returns></returns>
        public virtual PxDebuggerCode ReadFloat(ICommManager comm, int addr, int page, out double ret)
        {
            if (comm == null)
            {
                ret = 0;
                return PxDebuggerCode.NO_COMM;
            }

            int iLen = 8;

            // The 8-byte read uses a different command from the integer reads. The header is
            // otherwise built the same way.
            this.BuffTx[0] = (byte)PxDebuggerCommand.IDREADCHARMEMORY; // cerco di leggere
            this.BuffTx[1] = 0x00; // cerco di leggere
            this.BuffTx[2] = (byte)iLen; // 8 locazioni
            this.BuffTx[3] = (byte)(iLen >> 8);
            this.BuffTx[4] = (byte)(addr);
            this.BuffTx[5] = (byte)(addr >> 8);
            this.BuffTx[6] = (byte)(addr >> 16);
            this.BuffTx[7] = (byte)(addr >> 24);

            // segnalo di aspettarmi una risposta
            comm.WriteData(this.BuffTx, 8);

            // leggo la risposta
            ret = 0;

            this.BuffRx = comm.ReadData(iLen);

            if (this.BuffRx == null)
            {
                return PxDebuggerCode.TIMEOUT;
            }

            if (this.BuffRx.Length == 0)
            {
                return PxDebuggerCode.TIMEOUT;
            }

            byte[] val = new byte[8];

            for (int i = 0; i < 8; i++)
            {
                val[i] = this.BuffRx[7 - i];
            }

            ret = BitConverter.ToDouble(val, 0);

            return PxDebuggerCode.READ_OK;
        }

        //=====================
        /// <summary>
        /// Scrittura di un byte.
        /// </summary>
        /// <param name="comm"></param>
        /// <param name="addr"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public virtual bool WriteByte(ICommManager comm, int addr, byte val)
        {
            // The write methods return false only when comm is null. They neither wait for nor
            // read any reply.
            if (comm == null)
            {
                return false;
            }

            int iLen = 1;

            // creo messaggio di scrittura
            this.BuffTx[0] = (byte)PxDebuggerCommand.IDWRITEMEMORY;
            this.BuffTx[1] = 0x00;
            this.BuffTx[2] = (byte)iLen;
            this.BuffTx[3] = (byte)(iLen >> 8);
            this.BuffTx[4] = (byte)(addr);
            this.BuffTx[5] = (byte)(addr >> 8);
            this.BuffTx[6] = (byte)(addr >> 16);
            this.BuffTx[7] = (byte)(addr >> 24);
            // The payload starts right after the header, at index 8, so the frame length is 8 +
            // iLen: 9 here, 10 and 12 for the 16- and 32-bit writes, and 16 for the 8-byte write.
            this.BuffTx[8] = val;

            // scrivo
            comm.WriteData(this.BuffTx, 9);

            // true means only that the frame was passed to WriteData.
            return true;
        }

        //=====================
        /// <summary>
        /// Scrittura di un due byte.
        /// </summary>
        /// <param name="comm"></param>
        /// <param name="addr"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public virtual bool WriteUInt16(ICommManager comm, int addr, ushort val)
        {
            if (comm == null)
            {
                return false;
            }

            int iLen = 2;

            // creo messaggio di scrittura
            this.BuffTx[0] = (byte)PxDebuggerCommand.IDWRITEMEMORY;
            this.BuffTx[1] = 0x00;
            this.BuffTx[2] = (byte)iLen;
            this.BuffTx[3] = (byte)(iLen >> 8);
            this.BuffTx[4] = (byte)(addr);
            this.BuffTx[5] = (byte)(addr >> 8);
            this.BuffTx[6] = (byte)(addr >> 16);
            this.BuffTx[7] = (byte)(addr >> 24);
            // The value uses the same low-byte-first order as the address, so 0xABCD is sent as CD
            // AB.
            this.BuffTx[8] = (byte)(val);
            this.BuffTx[9] = (byte)(val >> 8);

            // scrivo
            comm.WriteData(this.BuffTx, 10);

            return true;
        }

        //=====================
        /// <summary>
        /// Scrittura di un quattro byte.
        /// </summary>
        /// <param name="comm"></param>
        /// <param name="addr"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public virtual bool WriteInt32(ICommManager comm, int addr, int val)
        {
            if (comm == null)
            {
                return false;
            }

            int iLen = 4;

            // creo messaggio di scrittura
            this.BuffTx[0] = (byte)PxDebuggerCommand.IDWRITEMEMORY;
            this.BuffTx[1] = 0x00;
            this.BuffTx[2] = (byte)iLen;
            this.BuffTx[3] = (byte)(iLen >> 8);
            this.BuffTx[4] = (byte)(addr);
            this.BuffTx[5] = (byte)(addr >> 8);
            this.BuffTx[6] = (byte)(addr >> 16);
            this.BuffTx[7] = (byte)(addr >> 24);
            // 0x12345678 is sent as 78 56 34 12, and a negative value goes out as its
            // two's-complement bytes.
            this.BuffTx[8] = (byte)(val);
            this.BuffTx[9] = (byte)(val >> 8);
            this.BuffTx[10] = (byte)(val >> 16);
            this.BuffTx[11] = (byte)(val >> 24);

            // scrivo
            comm.WriteData(this.BuffTx, 12);

            return true;
        }

        //=====================
        /// <summary>
        /// Scrittura di un float.
        /// </summary>
        /// <param name="comm"></param>
        /// <param name="addr"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public virtual bool WriteFloat(ICommManager comm, int addr, double val)
        {
            if (comm == null)
            {
                return false;
            }

            int iLen = 8;
            byte[] boardBytes = new byte[8];

            // BitConverter.GetBytes returns the host's byte order. Reversing it mirrors ReadFloat,
            // so a value written here and read back with ReadFloat comes back unchanged.
            byte[] hostBytes = BitConverter.GetBytes(val);

            for (int i = 0; i < 8; i++)
            {
                boardBytes[i] = hostBytes[7 - i];
            }

            // creo messaggio di scrittura 0x10
            this.BuffTx[0] = (byte)PxDebuggerCommand.IDWRITECHARMEMORY;
            this.BuffTx[1] = 0x00;
            this.BuffTx[2] = (byte)iLen;
            this.BuffTx[3] = (byte)(iLen >> 8);
            this.BuffTx[4] = (byte)(addr);
            this.BuffTx[5] = (byte)(addr >> 8);
            this.BuffTx[6] = (byte)(addr >> 16);
            this.BuffTx[7] = (byte)(addr >> 24);

            // The reversed bytes fill indexes 8 to 15 of BuffTx, well inside its 1024 bytes.
            for (int i = 0; i < iLen; i++)
            {
                this.BuffTx[8 + i] = boardBytes[i];
            }

            // scrivo
            comm.WriteData(this.BuffTx, 16);

            return true;
        }
    }
}
