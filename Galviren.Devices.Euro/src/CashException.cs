/*
 * Defines an exception visible to COM, with a fixed GUID and ProgId, whose three string properties
 * report the message, stack trace and source of the wrapped inner exception if one exists,
 * otherwise of this exception itself. Fixed placeholder text replaces null values, so none of
 * these properties returns null.
 */
using System;
using System.Runtime.InteropServices;

namespace Galviren.Devices.Euro
{
    /// <summary>
    /// No class interface is generated, so COM clients reach members only through interfaces the
    /// class implements.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("BE923845-F27A-33BB-A509-6C896F798193")]
    [ProgId("Kelp.Galviren.EuroCashRegister.Exception")]
    public class CashException : Exception
    {
        public CashException()
        {
        }
        internal CashException(String message)
            : base(message)
        {
        }
        /// <summary>
        /// A null argument throws NullReferenceException here, before the base constructor runs.
        /// </summary>
        internal CashException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
        internal CashException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
        public String InnerMessage
        {
            get
            {
                // The inner exception takes precedence: once it is set, the outer message is never
                // consulted, even if the inner message is null.
                if (InnerException != null)
                {
                    if (InnerException.Message != null)
                        return InnerException.Message;
                    return "InnerMessage null";
                }
                if (Message != null)
                    return Message;
                return "Message null";
            }
        }
        public String InnerStackTrace
        {
            get
            {
                if (InnerException != null)
                {
                    if (InnerException.StackTrace != null)
                        return InnerException.StackTrace;
                    return "InnerStackTrace null";
                }
                // StackTrace stays null until the exception has actually been thrown, so an
                // unthrown instance yields the placeholder.
                if (StackTrace != null)
                    return StackTrace;
                return "StackTrace null";
            }
        }
        public String InnerSource
        {
            get
            {
                if (InnerException != null)
                {
                    if (InnerException.Source != null)
                        return InnerException.Source;
                    return "InnerSource null";
                }
                if (Source != null)
                    return Source;
                return "Source null";
            }
        }
    }
}
