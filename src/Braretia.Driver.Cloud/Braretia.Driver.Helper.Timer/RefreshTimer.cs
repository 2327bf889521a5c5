/*
 * Keeps one CTimer, made by Start and disposed by Stop, and passes its ticks on to TimerAlarm
 * subscribers; Stop does nothing before Start.
 */
using System;
using Crestron.SimplSharp;

namespace Braretia.Driver.Helper.Timer
{
    /// <summary>
    /// Raises TimerAlarm at once when started, then every period.
    /// </summary>
    public class RefreshTimer
    {
        private readonly long _periodInMs;

        private CTimer _timer;

        public event Action TimerAlarm;

        public RefreshTimer(int periodInSeconds)
        {
            // The long factor keeps the product from overflowing int: 50 seconds becomes 50000 ms.
            _periodInMs = periodInSeconds * 1000L;
        }

        public void Start()
        {
            _timer = new CTimer(Alarm, null, 0, _periodInMs);
        }

        public void Stop()
        {
            if (_timer == null)
            {
                return;
            }
            _timer.Dispose();
            _timer = null;
        }

        private void Alarm(object userSpecific)
        {
            var alarm = TimerAlarm;
            if (alarm != null)
            {
                alarm();
            }
        }
    }
}
