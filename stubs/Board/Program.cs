// Stands in for the target board: starts Board on TCP (127.0.0.1) or on a serial pty path.
namespace Velrazo.Debug.Stubs
{
    using System;
    using System.IO;
    using System.Threading;

    public static class Program
    {
        public static int Main(string[] args)
        {
            Board board = new Board();
            if (args.Length == 2 && args[0] == "tcp")
            {
                board.ListenTcp(int.Parse(args[1]));
                Console.WriteLine("Board listening on 127.0.0.1:" + args[1]);
                Thread.Sleep(Timeout.Infinite);
            }
            else if (args.Length == 2 && args[0] == "serial")
            {
                Console.WriteLine("Board serving " + args[1]);
                using (FileStream stream = new FileStream(args[1], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
                {
                    board.Serve(stream);
                }
            }
            else
            {
                Console.Error.WriteLine("usage: Board tcp PORT | serial PATH");
                return 2;
            }

            return 0;
        }
    }
}
