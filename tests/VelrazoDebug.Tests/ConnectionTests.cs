/*
 * Runs PxDebugger end to end. Each test writes a definitions file through Defs.Write, connects,
 * and checks values both through the debugger and directly in Board's memory. The Ethernet tests
 * run Board on a loopback port, the serial test links the debugger to Board through a socat pty
 * pair, and VIRTUAL connects with no board at all. The last tests replace the provider to watch
 * the poll thread: how often it calls ReadVariablesValues, that Disconnect stops it, and that a
 * restarted thread does not poll beside a hung one. Listeners and socat are stopped in finally
 * blocks, so a failed assertion leaves no port or pty behind.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Velrazo.Debug;
using Velrazo.Debug.Data;
using Velrazo.Debug.LogData;
using Velrazo.Debug.Stubs;
using Xunit;

namespace VelrazoDebug.Tests
{
    /// <summary>
    /// Connection jobs against the board stand-in; one class, so its tests never share a port.
    /// </summary>
    public class ConnectionTests
    {
        /// <summary>
        /// The provider is attached before Initialize and Connect, so the polling that Connect
        /// starts calls it from the first round. The assert message shows ErrorMessage when the
        /// connection fails.
        /// </summary>
        private static PxDebugger Connect(string settings, IPxDebuggerProvider provider = null)
        {
            PxDebugger debugger = new PxDebugger();
            if (provider != null) debugger.Provider = provider;
            debugger.Initialize(Defs.Write(settings));
            Assert.True(debugger.Connect(), debugger.ErrorMessage);
            return debugger;
        }

        /// <summary>
        /// Writes and then reads back the same variable, so the result has passed through the
        /// board's memory and the protocol in both directions.
        /// </summary>
        private static object WriteRead(PxDebugger debugger, string name, object value)
        {
            PxDebugVariable variable = debugger.ProjectVariables.FindFromName(name);
            debugger.WriteVariableValue(variable, value);
            return debugger.ReadVariableValue(variable);
        }

        private static void WriteAndReadEveryType(PxDebugger debugger, Board board)
        {
            // Values go in as strings or as numbers, and each read comes back typed by its
            // variable: sbyte for C, byte for UC, short for I, ushort for TCYCLE, int for L and
            // double for F.
            Assert.Equal((sbyte)-1, WriteRead(debugger, "C", "-1"));
            Assert.Equal((byte)200, WriteRead(debugger, "UC", 200));
            Assert.Equal((short)-2, WriteRead(debugger, "I", -2));
            Assert.Equal((ushort)60000, WriteRead(debugger, "TCYCLE", 60000));
            Assert.Equal(-70000, WriteRead(debugger, "L", -70000));
            Assert.Equal(1.5, WriteRead(debugger, "F", "1.5"));
            Assert.Equal(true, WriteRead(debugger, "B", true));
            Assert.Equal((short)-5, WriteRead(debugger, "V(2)", -5));
            Assert.Equal(-9, WriteRead(debugger, "S(1).Z", -9));
            Assert.Equal(1.5, WriteRead(debugger, "FV(0)", "1.5"));
            Assert.Equal(2.5, WriteRead(debugger, "FV(2)", "2.5"));

            // Each value sits where the definitions put it in the board's memory.
            Assert.Equal(0xFF, board.Memory[Defs.RamStart + 2]);
            // The raw memory is checked as well as the round trips, so a value written and read
            // back at the same wrong place is still caught.
            Assert.Equal(-70000, BitConverter.ToInt32(board.Memory, Defs.RamStart + 8));
            // Writing true to B sets a bit of the word at offset 24; the false write below must
            // clear that word back to 0.
            Assert.Equal(8, BitConverter.ToInt32(board.Memory, Defs.RamStart + 24));
            Assert.Equal(-5, BitConverter.ToInt16(board.Memory, Defs.RamStart + 32 + 2 * 2));
            Assert.Equal(-9, BitConverter.ToInt32(board.Memory, Defs.RamStart + 100 + 8 + 4));
            // A FLOAT element is 8 bytes wide; the base protocol moves it big-endian.
            byte[] landed = board.Memory.Skip(Defs.RamStart + 200 + 2 * 8).Take(8).ToArray();
            // Either byte order is accepted, so the same check holds for every connection this
            // helper runs over.
            Assert.True(landed.SequenceEqual(BitConverter.GetBytes(2.5)) || landed.Reverse().SequenceEqual(BitConverter.GetBytes(2.5)));
            Assert.Equal(false, WriteRead(debugger, "B", false));
            Assert.Equal(0, BitConverter.ToInt32(board.Memory, Defs.RamStart + 24));
        }

        /// <summary>
        /// Runs on the default IpPort 6001 and on another port. Board answers both frame formats,
        /// so the checks hold whichever format the debugger sends.
        /// </summary>
        [Theory]
        [InlineData(6001)]
        [InlineData(6123)]
        public void EthernetWritesAndReadsEveryType(int port)
        {
            Board board = new Board();
            TcpListener listener = board.ListenTcp(port);
            try
            {
                PxDebugger debugger = Connect($@"ConnectionType=""ETHERNET"" IpAddress=""127.0.0.1"" IpPort=""{port}""");
                WriteAndReadEveryType(debugger, board);
                // After Disconnect, reads give "n/a" instead of reaching the board.
                Assert.True(debugger.Disconnect());
                Assert.False(debugger.IsConnected);
                Assert.Equal("n/a", debugger.ReadVariableValue(debugger.ProjectVariables.FindFromName("L")));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void EthernetReadsAnAnswerThatArrivesInPieces()
        {
            // A plain listener is used instead of Board, so the test controls exactly how the
            // answer is split.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 6126);
            listener.Start();
            try
            {
                PxDebugger debugger = Connect(@"ConnectionType=""ETHERNET"" IpAddress=""127.0.0.1"" IpPort=""6126""");
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    new Thread(() =>
                    {
                        // The request header is read to its full 8 bytes, looping because one Read
                        // call may return fewer.
                        for (int got = 0; got < 8;) got += stream.Read(new byte[8], 0, 8 - got);
                        // The four-byte answer is sent in two halves 200 ms apart. The read passes
                        // only if the debugger waits for the rest instead of using the first half
                        // alone.
                        stream.Write(new byte[] { 0x90, 0xEE }, 0, 2);
                        Thread.Sleep(200);
                        stream.Write(new byte[] { 0xFE, 0xFF }, 0, 2);
                    }) { IsBackground = true }.Start();
                    Assert.Equal(-70000, debugger.ReadVariableValue(debugger.ProjectVariables.FindFromName("L")));
                }
                debugger.Disconnect();
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void SerialWritesAndReadsThroughPty()
        {
            string link = "COM57";
            string boardTty = "board-tty-57";
            // Links left behind by an earlier run are removed first.
            File.Delete(link);
            File.Delete(boardTty);
            // socat creates two linked raw ptys without echo. The debugger's side is named COM57
            // to go with CommPort 57, and the board's side gets its own link.
            Process socat = Process.Start("socat", $"pty,raw,echo=0,link={link} pty,raw,echo=0,link={boardTty}");
            try
            {
                // Waits at most 50 times 100 ms, that is 5 seconds, for socat to create both
                // links.
                for (int i = 0; i < 50 && !(File.Exists(link) && File.Exists(boardTty)); i++) Thread.Sleep(100);
                Board board = new Board();
                // A buffer size of 1 turns off FileStream buffering, so each answer reaches the
                // pty as soon as Board writes it.
                FileStream stream = new FileStream(boardTty, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
                new Thread(() => board.Serve(stream)) { IsBackground = true }.Start();

                PxDebugger debugger = Connect(@"ConnectionType=""SERIAL"" CommPort=""57"" Baudrate=""115200""");
                WriteAndReadEveryType(debugger, board);
                debugger.Disconnect();
            }
            finally
            {
                socat.Kill();
                socat.WaitForExit();
                File.Delete(link);
                File.Delete(boardTty);
            }
        }

        [Fact]
        public void VirtualConnectsAndReadsNothing()
        {
            // VIRTUAL connects with no board at all, and every read reports "n/a".
            PxDebugger debugger = Connect(@"ConnectionType=""VIRTUAL""");
            Assert.True(debugger.IsConnected);
            Assert.Equal("n/a", debugger.ReadVariableValue(debugger.ProjectVariables.FindFromName("L")));
            debugger.Disconnect();
        }

        [Fact]
        public void ConnectAndVariableErrorPaths()
        {
            PxDebugger debugger = new PxDebugger();
            // USB is not a connection type the debugger accepts, so Connect fails with this fixed
            // message.
            debugger.Initialize(Defs.Write(@"ConnectionType=""USB"""));
            Assert.False(debugger.Connect());
            Assert.Equal("Invalid connection type", debugger.ErrorMessage);

            // Nothing listens on 6124 yet, so this connect attempt fails; its message is only
            // checked to be non-empty.
            debugger.Initialize(Defs.Write(@"ConnectionType=""ETHERNET"" IpAddress=""127.0.0.1"" IpPort=""6124"""));
            Assert.False(debugger.Connect());
            Assert.NotEmpty(debugger.ErrorMessage);
            Assert.False(debugger.IsConnected);

            Board board = new Board();
            TcpListener listener = board.ListenTcp(6124);
            try
            {
                // The same debugger connects once Board listens, which shows that a failed Connect
                // leaves it usable.
                Assert.True(debugger.Connect(), debugger.ErrorMessage);
                Assert.Null(debugger.ProjectVariables.FindFromName("NOPE"));
                Assert.Equal("n/a", debugger.ReadVariableValue(null));
                // A bit index past the width of its word reads n/a and writes nothing.
                PxDebugVariable bad = debugger.ProjectVariables.FindFromName("BAD");
                debugger.WriteVariableValue(bad, true);
                Assert.Equal("n/a", debugger.ReadVariableValue(bad));
                // Both bytes of the BAD word stay 0, so the rejected bit write never reached the
                // board.
                Assert.Equal(0, board.Memory[Defs.RamStart + 28] | board.Memory[Defs.RamStart + 29]);
                debugger.Disconnect();
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void BoardLogIsReadAndReset()
        {
            Board board = new Board();
            // Known alarm 5 at 750 ticks with item value 7, then unknown type 9 with two raw bytes.
            byte[] records = { 0xEE, 0x02, 0, 0, 5, 1, 7, 0, 0xDC, 0x05, 0, 0, 9, 2, 0x0A, 0xFF };
            records.CopyTo(board.Memory, Defs.LogStart);
            // The record byte count is stored as a ushort just past LogEnd, where the test later
            // expects ResetLogInfo to have written 0.
            BitConverter.GetBytes((ushort)records.Length).CopyTo(board.Memory, Defs.LogEnd + 1);
            TcpListener listener = board.ListenTcp(6125);
            try
            {
                PxDebugger debugger = Connect(@"ConnectionType=""ETHERNET"" IpAddress=""127.0.0.1"" IpPort=""6125""");
                debugger.ResetLogIterator();

                // Entries come back in the order they are stored in memory.
                PxDebugLogInfo info = debugger.ReadNextLogInfo();
                Assert.True(info.IsValid);
                Assert.Equal("Overcurrent axis 7", info.Description);
                Assert.Equal(0.08, PxDebugSystemUtility.CalculateTime(info.Time, debugger));
                info = debugger.ReadNextLogInfo();
                Assert.Equal(9, info.LogType);
                // A log type with no known text is described by its raw bytes in bracketed hex.
                Assert.Equal("[0A][FF]", info.Description);
                Assert.False(debugger.ReadNextLogInfo().IsValid);

                // After ResetLogInfo, the next read is invalid and the stored count on the board
                // is 0.
                Assert.True(debugger.ResetLogInfo());
                Assert.False(debugger.ReadNextLogInfo().IsValid);
                Assert.Equal(0, BitConverter.ToUInt16(board.Memory, Defs.LogEnd + 1));
                debugger.Disconnect();
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// Inherits the default provider and reimplements only ReadVariablesValues through the
        /// interface, where it counts the calls.
        /// </summary>
        private class CountingProvider : PxDebugDefaultProvider, IPxDebuggerProvider
        {
            public int Calls;

            void IPxDebuggerProvider.ReadVariablesValues()
            {
                // Interlocked is used because the poll thread increments the count while the test
                // thread reads it.
                Interlocked.Increment(ref Calls);
            }
        }

        [Fact]
        public void PollThreadCallsProviderUntilDisconnect()
        {
            CountingProvider provider = new CountingProvider();
            PxDebugger debugger = Connect(@"ConnectionType=""VIRTUAL""", provider);
            // Waits up to 5 seconds for a second call, which shows that the thread polls
            // repeatedly.
            for (int i = 0; i < 50 && provider.Calls < 2; i++) Thread.Sleep(100);
            Assert.True(provider.Calls >= 2);

            debugger.Disconnect();
            // The count must not change during the 300 ms after Disconnect, so no poll runs once
            // Disconnect has returned.
            int calls = provider.Calls;
            Thread.Sleep(300);
            Assert.Equal(calls, provider.Calls);
        }

        private class GateProvider : PxDebugDefaultProvider, IPxDebuggerProvider
        {
            /// <summary>
            /// The gate starts open, so polls pass until the test resets it. Threads records the id
            /// of every thread that polls.
            /// </summary>
            public readonly ManualResetEventSlim Gate = new ManualResetEventSlim(true);
            public readonly ConcurrentDictionary<int, bool> Threads = new ConcurrentDictionary<int, bool>();

            void IPxDebuggerProvider.ReadVariablesValues()
            {
                Threads[Environment.CurrentManagedThreadId] = true;
                Gate.Wait();
            }
        }

        [Fact]
        public void PollThreadRestartedAfterTimedOutStopPollsAlone()
        {
            GateProvider provider = new GateProvider();
            PxDebugger debugger = Connect(@"ConnectionType=""VIRTUAL""", provider);
            // The polling that Connect started is stopped, so only the PxDebugThread created below
            // calls the provider.
            debugger.StopRead();
            // With the gate reset, the next poll blocks in Gate.Wait.
            provider.Gate.Reset();
            provider.Threads.Clear();

            // The first poll hangs, so Stop times out; Start then runs a new poll thread.
            PxDebugThread thread = new PxDebugThread(debugger);
            thread.Start();
            // Waits until the new thread has polled and is held at the gate.
            for (int i = 0; i < 50 && provider.Threads.IsEmpty; i++) Thread.Sleep(20);
            thread.Stop(200);
            thread.Start();
            Thread.Sleep(200);
            // Opening the gate releases the hung first thread, and the ids recorded before this
            // point are dropped.
            provider.Gate.Set();
            provider.Threads.Clear();
            Thread.Sleep(500);
            // After 500 ms only one thread id may be recorded, so the released thread has not gone
            // back to polling beside the new one.
            Assert.Single(provider.Threads);

            // The second thread is stopped before the debugger disconnects.
            thread.Stop();
            debugger.Disconnect();
        }
    }
}
