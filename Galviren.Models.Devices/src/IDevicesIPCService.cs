using System;

namespace Galviren
{
	/// <summary>
	/// Constants used by the GalvirenDevicesService IPC.
	/// </summary>
	public static class GalvirenIpcConstants
	{
		/// <summary>
		/// The service class below is this action plus the class name.
		/// </summary>
		public const string AndroidActionBind = "com.lorvito.galviren.appservice";
		public const string AndroidServiceClass = "com.lorvito.galviren.appservice.GalvirenDevicesService";
		/// <summary>
		/// The server and the client must use this exact pipe name to connect.
		/// </summary>
		public const string PipeName = "GalvirenDevicesPipe";
	}

	/// <summary>
	/// Outbound broadcast contract: Galviren (Android) — send barcode/weight to another registered app (e.g. App2).
	/// </summary>
	public static class GalvirenIpcBroadcastConstants
	{
		/// <summary>Target package id for inter-app intent (Galviren → App2).</summary>
		public const string App2Package = "com.lorvito.pokladna";

		/// <summary>Action string for scan/weight events sent to App2.</summary>
		public const string ActionEvent = "com.lorvito.galviren.EVENT";

		/// <summary>Intent extra — value is <see cref="TypeScan"/> or <see cref="TypeWeight"/>.</summary>
		public const string ExtraType = "type";

		/// <summary>Intent extra — barcode string or weight.</summary>
		public const string ExtraValue = "value";

		/// <summary>
		/// Receivers compare these literal strings, so changing them breaks existing listeners.
		/// </summary>
		public const string TypeScan = "scan";
		/// <summary>
		/// The weight value travels as text in the same extra as a scan.
		/// </summary>
		public const string TypeWeight = "weight";
	}
}
