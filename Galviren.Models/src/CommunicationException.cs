using System;
using System.Runtime.Serialization;
using Tools;
using Galviren;

namespace Galviren
{
    /// <summary>
    /// Výnimka spustená pri v komunikácii medzi PosClientom ajednotlivými služby (BCService, BOService ...
    /// Obsahuje kód, chyby
    /// </summary>
    [Serializable]
    public class CommunicationException : MessageException
    {
        /// <summary>
        /// Konštruktor
        /// </summary>
        public CommunicationException()
            : base()
		{
		}
		/// <summary>
		/// Konštruktor
		/// </summary>
		public CommunicationException(String message)
			: base(message)
		{			
		}
		/// <summary>
		/// Konštruktor
		/// </summary>
		public CommunicationException(String message, System.Diagnostics.TraceEventType eventType)
			: base(message, eventType)
		{
		}

		/// <summary>
		/// Kontruktor
		/// </summary>
		public CommunicationException(String message, Exception inner)
			: base(message, inner)
		{
		}

		/// <summary>
		/// Konštruktor
		/// </summary>
		protected CommunicationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
    }
    
}
