/*
 * Carries a messaging error message with a trace severity that defaults to Error.
 */
using System.Diagnostics;

namespace Galviren.Devices.ServerService
{
	public class MessagingSystemException
	{
		public MessagingSystemException(string message)
		{
			Message = message;
			EventType = TraceEventType.Error;
		}

		public string Message { get; set; }
		public TraceEventType EventType { get; set; }
	}
}
