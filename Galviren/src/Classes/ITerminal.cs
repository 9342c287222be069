/*
 * Payment terminal contract for payments, day reports and a link test; printing a copy of the last
 * receipt is a separate interface, so a terminal can implement ITerminal without it.
 */
using System.Runtime.InteropServices;

namespace Galviren.Classes
{
    [ComVisible(false)]
    public interface ITerminal
    {
        PayData PayExecute(PayData payData);

        DayReportInfo PayDayReport(bool onlySubTotal);

        bool PayLinkTest();
    }

    [ComVisible(false)]
    public interface ITerminalPrintCopyLast
    {
        bool PayPrintCopyLast();
    }
}
