using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using Tools;

namespace Galviren.Classes
{
    /// <summary>
    /// Communication Exception
    /// </summary>
    [Serializable]
    public class CommunicationException : MessageException
    {
        /// <summary>
        /// Constructor
        /// </summary>

        public CommunicationException()
        { }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        public CommunicationException(string message)
            : base(message)
        { }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        /// <param name="eventType"></param>
        public CommunicationException(string message, TraceEventType eventType)
            : base(message, eventType)
        { }

        /// <summary>
        /// constructof for my type of exception 
        /// </summary>
        /// <param name="message"></param>
        /// <param name="inner"></param>
        public CommunicationException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Constructor for serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected CommunicationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
