using System.Diagnostics;

namespace Tools
{
    /// <summary>
    /// An error or notice meant for the user: its text is shown as it is, EventType says how grave it is.
    /// </summary>
    [Serializable]
    public class MessageException : System.Exception
    {
        TraceEventType? eventTypeApp;

        public MessageException() { }
        public MessageException(string message) : this(message, TraceEventType.Error) { }
        public MessageException(string message, TraceEventType eventType) : this(message, eventType, false) { }
        public MessageException(string message, TraceEventType eventType, bool showBallon, params object[] customData) : base(message)
        {
            EventType = eventType;
            ShowBallon = showBallon;
            CustomData = customData;
        }
        public MessageException(string message, TraceEventType eventType, params object[] customData) : this(message, eventType, false, customData) { }
        public MessageException(string message, TraceEventType eventType, System.Exception innerException) : base(message, innerException) { EventType = eventType; }
        public MessageException(string message, System.Exception innerException, bool showBallon = false) : base(message, innerException) { ShowBallon = showBallon; }
        public MessageException(string message, System.Exception innerException, params object[] customData) : base(message, innerException) { CustomData = customData; }
        public MessageException(string message, bool showBallon) : this(message, TraceEventType.Error, showBallon) { }
        public MessageException(string message, params object[] customData) : this(message, TraceEventType.Error, false, customData) { }

        protected MessageException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        public TraceEventType EventType { get; set; } = TraceEventType.Error;

        /// <summary>The level the application reports; EventType unless set.</summary>
        public TraceEventType EventTypeApp { get => eventTypeApp ?? EventType; set => eventTypeApp = value; }

        /// <summary>Write the exception to the event log.</summary>
        public bool LogEvent { get; set; }

        /// <summary>Show it as a balloon (tray) message, not in a message box.</summary>
        public bool ShowBallon { get; set; }

        public object[] CustomData { get; set; }

        public int ErrorCode { get; set; }
    }
}
