using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Galviren.Devices.Efox
{
    /// <summary>
    /// Marked serializable so the exception can cross application domain or remoting boundaries;
    /// the protected serialization constructor below is what makes that work.
    /// </summary>
    [ComVisibleAttribute(false)]
    [Serializable()]
    public class BillPrintedButWarningException : Exception
    {
        public BillPrintedButWarningException() : base() { }
        public BillPrintedButWarningException(string message) : base(message) { }
        public BillPrintedButWarningException(string message, System.Exception inner) : base(message, inner) { }

        // A constructor is needed for serialization when an
        // exception propagates from a remoting server to the client.
        protected BillPrintedButWarningException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

}
