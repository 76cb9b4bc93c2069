/*
 * Sends an analytics event to Kontagent and writes a log line about it. The event carries a type
 * and a time in seconds. Log fills in default fields: the strings "APP" and "NETWORK_OPP", the
 * type's name, and the time in milliseconds as the value. Subclasses can override UpdateData to
 * change these fields before sending. If SetTime was never called, the time stays zero.
 */
using System;

namespace NetworkAnalytics
{
    public class EventData
    {
        private readonly Event.Type _eventType;

        public EventData(Event.Type eventType)
        {
            _eventType = eventType;
        }

        /// <summary>
		///     Gets the type of this event.
		/// </summary>
        public Event.Type Type
        {
            get { return _eventType; }
        }

        private float _time;

        /// <summary>
		///     Gets the time this event happenned, in milliseconds.
		/// </summary>
        public int TimeMs
        {
            // Converts seconds to milliseconds; the cast truncates toward zero, so 1.5f gives
            // 1500.
            get { return (int) (1000.0f*_time); }
        }

        public void SetTime(float time)
        {
            _time = time;
        }

        public void Log()
        {
            string name = string.Empty;
            string st1 = "APP";
            string st2 = "NETWORK_OPP";
            string st3 = Type.ToString();
            int? level = null;
            int? value = TimeMs;

            // Defaults are set first, so an override sees them and may replace any of them; the
            // base method leaves them as they are.
            UpdateData(ref name, ref st1, ref st2, ref st3, ref level, ref value);

            Zenmetor.Kontagent.Kontagent.LogEvent(name, st1, st2, st3, level, value);
            Logger.Info("{0} -> logged", this);
        }

        public override string ToString()
        {
            return string.Format("[EventData: {0}]", GetDataString());
        }

        protected virtual string GetDataString()
        {
            return string.Format("type={0}, time={1}", _eventType, _time);
        }

        protected virtual void UpdateData(ref string name, ref string st1, ref string st2, ref string st3,
            ref int? level, ref int? value)
        {
        }

        #region Nested type: Logger

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("NetworkAnalytics.EventData");
            }
        }

        #endregion
    }
}
