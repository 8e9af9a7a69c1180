// Stands in for the target board: a flat 1 MiB memory served with both wire protocols.
namespace Velrazo.Debug.Stubs
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    /// <summary>
    /// Answers the frames of PxDebuggerProtocolBase (second header byte 0) and of
    /// PxProtocolPort6001 (second header byte 1 to read, 2 to write) on any stream.
    /// </summary>
    public class Board
    {
        public byte[] Memory { get; } = new byte[1 << 20];

        /// <summary>
        /// Listens on 127.0.0.1 and serves each client on its own thread until the listener stops.
        /// </summary>
        public TcpListener ListenTcp(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() => { using (client) Serve(client.GetStream()); }) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        /// <summary>
        /// Serves frames until the stream ends.
        /// </summary>
        public void Serve(Stream stream)
        {
            byte[] header = new byte[8];
            try
            {
                while (ReadExactly(stream, header, 8))
                {
                    byte[] answer = Handle(stream, header);
                    if (answer != null)
                    {
                        stream.Write(answer, 0, answer.Length);
                        stream.Flush();
                    }
                }
            }
            catch (IOException)
            {
            }
        }

        private byte[] Handle(Stream stream, byte[] h)
        {
            int addr;
            int len;
            if (h[1] == 0)
            {
                len = h[2] | (h[3] << 8);
                addr = BitConverter.ToInt32(h, 4);
                switch (h[0])
                {
                    case 0x03:
                    case 0x11:
                        return Slice(addr, len);
                    case 0x02:
                    case 0x10:
                        ReadExactly(stream, Memory, addr, len);
                        return null;
                }
                throw new IOException("unknown command " + h[0]);
            }

            addr = BitConverter.ToInt32(h, 3);
            len = h[7];
            if (h[1] == 2)
            {
                ReadExactly(stream, Memory, addr, len);
                return new byte[] { Checksum(addr, len) };
            }

            byte[] data = Slice(addr, len);
            byte[] answer = new byte[len + 1];
            answer[0] = Checksum(addr, len);
            Array.Copy(data, 0, answer, 1, len);
            return answer;
        }

        private byte[] Slice(int addr, int len)
        {
            byte[] data = new byte[len];
            Array.Copy(Memory, addr, data, 0, len);
            return data;
        }

        private byte Checksum(int addr, int len)
        {
            byte sum = 0;
            for (int i = 0; i < len; i++)
            {
                sum += Memory[addr + i];
            }

            return sum;
        }

        private static bool ReadExactly(Stream stream, byte[] buff, int len)
        {
            return ReadExactly(stream, buff, 0, len);
        }

        private static bool ReadExactly(Stream stream, byte[] buff, int offset, int len)
        {
            int done = 0;
            while (done < len)
            {
                int n = stream.Read(buff, offset + done, len - done);
                if (n <= 0)
                {
                    return false;
                }

                done += n;
            }

            return true;
        }
    }
}
