/*
 * Base for a single cloud-controlled device: it holds the id and name, turns incoming commands
 * into state objects through subclass converters, and raises SendUpdate with the device id so a
 * listening service can forward them. State read from the cloud goes the other way, through
 * ConvertGetState into the UpdateUi event. In buffer mode the first update starts a ten-second
 * one-shot timer, later updates are held back until it fires, and then each state from
 * ConvertUpdateStateBuffer is sent in turn. An optional cache service stores values keyed by
 * device id and name.
 */
using System;
using Crestron.SimplSharp;
using Braretia.Driver.Cloud;
using Braretia.Driver.Helper.Logger;

namespace Braretia.Driver.Cloud
{
    public abstract class Device
    {
        private string _id;
        private string _name;
        protected ILogger Logger;
        /// <summary>
        /// True from the start of a buffer timer until its callback has sent the buffered states;
        /// while true, both outgoing updates and UI refreshes are suppressed.
        /// </summary>
        protected bool _isTimerStart;
        /// <summary>
        /// Null when the obsolete constructor is used, in which case Save does nothing and Read
        /// throws NotImplementedException.
        /// </summary>
        private readonly ICacheService _cacheService;

        public event Action<object> UpdateUi;
        public event Action<string, object> SendUpdate;

        public abstract string GetDescription();
        public abstract string GetManufacturer();
        public abstract string GetModel();
        public abstract string GetDeviceType();
        public abstract string GetDeviceSubtype();

        public string GetId()
        {
            return _id;
        }

        public string GetName()
        {
            return _name;
        }

        protected abstract object InitValue();
        protected abstract object ConvertUpdateState(string type, object value);
        protected abstract object ConvertGetState(string type, object value);
        protected abstract System.Collections.Generic.IEnumerable<object> ConvertUpdateStateBuffer();

        protected bool IsBufferMode { get; set; }
        /// <summary>
        /// Leaves the cache service null; id, name and logger must be non-null or
        /// ArgumentNullException is thrown.
        /// </summary>
        [Obsolete]
        public Device(string id, string name, ILogger logger)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            _id = id;
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            _name = name;
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            Logger = logger;
            IsBufferMode = false;
            _isTimerStart = false;
            Logger.Debug("Thermostat ID: {0} is created", _id);
        }

        /// <summary>
        /// A null cacheService is accepted; only id, name and logger are checked.
        /// </summary>
        public Device(string id, string name, ICacheService cacheService, ILogger logger)
        {
            _cacheService = cacheService; 
            if (id == null) 
            { 
                throw new ArgumentNullException("id"); 
            } 
            _id = id; 
            if (name == null) 
            { 
                throw new ArgumentNullException("name"); 
            } 
            _name = name; 
            if (logger == null) 
            { 
                throw new ArgumentNullException("logger"); 
            } 
            Logger = logger; 
            IsBufferMode = false; 
            _isTimerStart = false; 
            Logger.Debug("Thermostat ID: {0} is created", _id);
        }

        public void SendUpdateUi(object value)
        {
            UpdateUi(value);
        }

        /// <summary>
        /// Values are filed under this device's id, so two devices can use the same name without
        /// colliding.
        /// </summary>
        public void Save<T>(string name, T value)
        {
            if (_cacheService == null) return;
            _cacheService.Save(_id, name, value);
        }

        public T Read<T>(string name)
        {
            if (_cacheService == null) throw new NotImplementedException();
            return _cacheService.Read<T>(_id, name);
        }

        public void GetDeviceState(string type, object value)
        {
            // Skipped while a buffer timer is pending, so the UI is not refreshed in the middle of
            // a buffered batch.
            if (_isTimerStart) return;
            object state = ConvertGetState(type, value);
            UpdateUi(state);
        }

        /// <summary>
        /// Converts a command to state and then sends it, drops it, or starts buffering. Any
        /// exception, from the converter or from event handlers, is logged and swallowed.
        /// </summary>
        public void SendUpdateState(string type, object value)
        {
            try
            {
                // Conversion happens before the timer check, so a subclass sees every value even
                // when the send itself is skipped; a null result means there is nothing to send.
                object state = ConvertUpdateState(type, value);
                if (state == null) return;

                if (_isTimerStart)
                {
                    return;
                }
                if (IsBufferMode)
                {
                    Logger.Debug("Start timer");
                    _isTimerStart = true;
                    // One-shot Crestron timer with a 10000 ms delay, so the buffered states go out
                    // about ten seconds after the first update.
                    new CTimer(TimerCallback, 10000);
                    return;
                }

                SendUpdate(_id, state);
            }
            catch (Exception e)
            {
                Logger.Error("Error: {0}", e.Message);
                return;
            }
        }

        /// <summary>
        /// Sends the subclass's initial state once, so the cloud starts from a known value.
        /// </summary>
        public void Start()
        {
            try
            {
                var state = InitValue();
                Logger.Debug("Device {0} started", _id);
                SendUpdate(_id, state);
            }
            catch (Exception e)
            {
                Logger.Error("Error: {0}", e.Message);
            }
        }

        /// <summary>
        /// Sends each buffered state in order, then clears the flag so the next update can start a
        /// new timer.
        /// </summary>
        private void TimerCallback(object value)
        {
            Logger.Debug("Start execute");
            foreach (var state in ConvertUpdateStateBuffer())
            {
                SendUpdate(_id, state);
            }
            _isTimerStart = false;
        }
    }
}
