namespace Velrazo.Debug
{
    using System;
    using System.Threading;

    /// <summary>
    /// Polls ReadValues about every 100 ms on its own thread until it is stopped.
    /// </summary>
    public class PxDebugThread
    {
        protected PxDebugger _debugger;
        protected Thread _thread;
        /// <summary>
        /// Used both ways: Stop sets it to true and Run clears it on exit as the acknowledgement.
        /// It is not volatile, so visibility across threads depends on the JIT.
        /// </summary>
        protected bool _stop;

        public PxDebugThread(PxDebugger debugger)
        {
            _debugger = debugger;
        }

        public bool Start()
        {
            if (_thread != null)
            {
                return true;
            }

            _thread = new Thread(new ThreadStart(this.Run));
            _stop = false;
            _thread.Start();
            return true;
        }

        public bool Stop()
        {
            return this.Stop(-1);
        }

        public bool Stop(int waitTime)
        {
            if (_thread == null)
            {
                return true;
            }

            _stop = true;
            if (waitTime < 0)
            {
                // With a negative wait this blocks until Run has finished its current ReadValues,
                // which can mean forever if that call hangs.
                while (_stop)
                {
                    Thread.Sleep(100);
                }
            }
            else
            {
                DateTime dtStart = System.DateTime.Now;

                // This busy-waits without sleeping; on timeout _thread is dropped, and a loop
                // still running ends at its next check since it is no longer _thread.
                do
                {
                    if (!_stop)
                    {
                        break;
                    }

                    TimeSpan dtSpan = System.DateTime.Now - dtStart;
                    if (dtSpan.TotalMilliseconds > waitTime)
                    {
                        break;
                    }
                }
                while (true);
            }

            _thread = null;
            return true;
        }

        private void Run()
        {
            Thread self = Thread.CurrentThread;
            while (_stop != true && _thread == self)
            {
                if (_debugger != null)
                {
                    _debugger.ReadValues();
                }

                Thread.Sleep(100);
            }

            // A loop dropped by a timed-out Stop leaves the flag to the thread that replaced it.
            if (_thread == self)
                _stop = false;
        }
    }
}
