/*
 * Defines an exception that pairs its message with a caller-supplied integer code.
 */
using Tools;

namespace Galviren.Devices.Euro
{
    public class CashCodeException : MessageException
    {
        public int Code { get; set; }

        public CashCodeException(string message, int code) : base(message)
        {
            Code = code;
        }
    }
}
