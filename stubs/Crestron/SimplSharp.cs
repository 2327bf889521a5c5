// Stand-in for Crestron's SIMPL# SDK (Crestron.SimplSharp): the timers, locks and console
// that the driver uses on a processor, written over .NET's own. Not Crestron's code.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Crestron.SimplSharp
{
    public delegate void CTimerCallbackFunction(object userSpecific);

    public class CTimer : IDisposable
    {
        // A running timer stays referenced here until it has fired for the last time or is stopped.
        private static readonly HashSet<CTimer> Running = new HashSet<CTimer>();
        private readonly Timer _timer;
        private readonly CTimerCallbackFunction _callback;
        private readonly object _userSpecific;
        private readonly bool _isRepeating;

        public CTimer(CTimerCallbackFunction callbackFunction, long dueTime)
            : this(callbackFunction, null, dueTime, Timeout.Infinite)
        {
        }

        public CTimer(CTimerCallbackFunction callbackFunction, object userSpecific, long dueTime, long repeatPeriod)
        {
            _callback = callbackFunction;
            _userSpecific = userSpecific;
            _isRepeating = repeatPeriod != Timeout.Infinite;
            lock (Running)
            {
                Running.Add(this);
            }
            _timer = new Timer(Fire, null, dueTime, repeatPeriod);
        }

        public void Stop()
        {
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
            lock (Running)
            {
                Running.Remove(this);
            }
        }

        public void Dispose()
        {
            Stop();
            _timer.Dispose();
        }

        private void Fire(object state)
        {
            if (!_isRepeating)
            {
                Dispose();
            }
            _callback(_userSpecific);
        }
    }

    public class CCriticalSection
    {
        public void Enter()
        {
            Monitor.Enter(this);
        }

        public void Leave()
        {
            Monitor.Exit(this);
        }
    }

    public class CEvent
    {
        private readonly AutoResetEvent _event = new AutoResetEvent(false);

        public void Close()
        {
            _event.Close();
        }

        public bool Reset()
        {
            return _event.Reset();
        }

        public bool Set()
        {
            return _event.Set();
        }

        public bool Wait(int timeOutInMs)
        {
            return _event.WaitOne(timeOutInMs);
        }
    }

    public class CMutex
    {
        private readonly Mutex _mutex = new Mutex();

        public void Close()
        {
            _mutex.Close();
        }

        public void ReleaseMutex()
        {
            _mutex.ReleaseMutex();
        }

        public bool WaitForMutex()
        {
            return _mutex.WaitOne();
        }
    }

    public static class CrestronConsole
    {
        /// <summary>
        /// Here the line goes to the process's standard output, whereas on a processor Crestron's
        /// console prints to the processor's text console.
        /// </summary>
        public static void PrintLine(string message)
        {
            Console.WriteLine(message);
        }
    }
}
