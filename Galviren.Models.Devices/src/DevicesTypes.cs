/*
 * Payment terminal and scale contracts; PayExecute and ScaleExecute each take and return their
 * data object, and reprinting the last receipt is a separate optional interface.
 */
using Galviren.ConvertObjects;

namespace Galviren
{
	public interface ITerminal 
	{
		PayData PayExecute(PayData payData);
		DayReportInfo PayDayReport(bool onlySubTotal);

		bool PayLinkTest();
	}

	public interface ITerminalPrintCopyLast
	{
		bool PayPrintCopyLast();
	}

	public interface IScaleWeight
	{
		ScaleData ScaleExecute(ScaleData scaleData);
	}
}
