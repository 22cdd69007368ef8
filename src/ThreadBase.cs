/*
 * Runs a named background thread that calls an overridable loop body again and again until a stop
 * is requested. Start launches the thread, RequestStop sets the shared stop flag and runs the exit
 * hook, and Join waits for the thread to end. Subclasses override doWorkLoop with one pass of
 * work; the base version stops after a single pass.
 */
using System;
using System.Linq;
using System.Threading;

namespace SpotLib
{
    class ThreadBase
    {
        Thread _thread = null;
        string _name;
        bool _isRunning;
        bool _shouldStop;

        public ThreadBase(string name)
        {
            _isRunning = false;
            _shouldStop = false;
            _name = name;
        }

        /// <summary>
        /// The stop flag is checked only between passes, so a stop request takes effect once the
        /// current pass returns.
        /// </summary>
        private void doWork()
        {
            while (!_shouldStop)
            {
                doWorkLoop();
            }
            _isRunning = false;
        }

        protected virtual void doWorkLoop()
        {
            _shouldStop = true;
        }

        protected virtual void exitHandler()
        {
        }

        public bool Start()
        {
            if (!_isRunning)
            {
                _shouldStop = false;
                _thread = new System.Threading.Thread(doWork);
                _thread.Name = _name;
                _thread.IsBackground = true;
                // Set before the thread starts, so a loop that ends at once clears it for good.
                _isRunning = true;
                _thread.Start();
            }
            return _isRunning;
        }

        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
        }

        /// <summary>
        /// Does nothing unless the thread is running; exitHandler runs on the caller's thread after
        /// the flag is set.
        /// </summary>
        public void RequestStop()
        {
            if (_isRunning)
            {
                _shouldStop = true;
                this.exitHandler();
            }
        }

        public bool IsStopRequested { get { return _shouldStop; }  }

        public void Abort()
        {
            if (_thread != null && _thread.IsAlive == true)
            {
                _thread.Abort();
            }
        }

        public bool Join(int timeMs = -1)
        {
            // Returns false without waiting if the thread was never started or has finished; a
            // negative timeout waits without limit.
            if (_isRunning && _thread.IsAlive)
            {
                if (timeMs < 0)
                {
                    _thread.Join();
                    return true;
                }
                else
                {
                    return _thread.Join(TimeSpan.FromMilliseconds(timeMs));
                }
            }
            return false;
        }
    }
}
