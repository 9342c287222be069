/*
 * Contracts for customer displays, display and printer services, licensing, device configuration
 * and EET sending. ICustomerScreen extends the text display with bill and HTML output.
 * IDeviceScreenDisplayService<T> adds the same bill and HTML calls to IDeviceDisplayService and is
 * bound to an IConfigDevice type, so implementers provide both InitDisplay() and InitDisplay(T).
 */
using Galviren.ConvertObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Galviren
{
	public interface ICustomerDisplay
	{
		void DisplayRunDemo();

		/// <summary>
		/// Text goes to a numbered position, whereas IDeviceDisplayService.DisplayText takes two
		/// lines.
		/// </summary>
		void DisplayText(int position, string text);

		void DisplayClear();

		void DisplayData(DisplayData data);
	}

	public interface ICustomerScreen : ICustomerDisplay
	{
		void DisplayBill(Bill data, DisplayOperation operation = DisplayOperation.All);

		void DisplayHtml(string htmlData);
	}

	public interface IGPPayPaymentService
	{
		Task<string> PayIntentExecute(string payJsonRequestData, CancellationToken cancellationToken);
	}

	public interface IDeviceScreenDisplayService<T> : IDeviceDisplayService, IDisposable where T : IConfigDevice
	{
		void InitDisplay(T config);

		void DisplayBill(Bill data, DisplayOperation operation = DisplayOperation.All);

		void DisplayHtml(string htmlData);
	}

	public interface IDeviceDisplayService : IDisposable
	{
		void DisplayText(string line1, string line2);

		void DisplayDemo();

		void DisplayClear();

		bool IsReady();

		void InitDisplay();
	}

	public interface IDevicePrinterService
	{
		string SerialNo { get; }
		string Model { get; }

		int GetStatus();

		void SendData(byte[] data);
		/// <summary>
		/// Two SendData overloads accept the same bytes as an array or as a list.
		/// </summary>
		void SendData(List<byte> data);

		bool IsReady();

		void InitSetup();

		void OpenCashDrawer();
	}

	public interface IDeviceLicensed
	{
		bool IsLicenseNeed();

		byte TypeLicenseNeed();

		void SetLicenses(List<License> licenses);
	}

	public interface IConfigDevice
	{
		bool IsPossible(Operation operation);

		string GetVersion();

		void SetConfigurationMode();
	}

	public interface IEETDevice
	{
		EETData SendEETData(EETData data, bool firstSentDefault);
	}
}
