#region Using Directives

using Galviren.Base;

using System.ComponentModel;

#endregion

namespace Galviren.Devices.ServerService {
	/// <summary>
	/// LAN transport used when this app consumes a remote server POS client.
	/// </summary>
	public enum POSClientLanTransport {
		/// <summary>
		/// Auto is 0, so a field or setting left at its default value selects automatic transport.
		/// </summary>
		[Browsable( true )]
		[LocalizedDescription( "POSClientLanTransport_Auto" )]
		Auto = 0,

		[Browsable( true )]
		[LocalizedDescription( "POSClientLanTransport_NetTcp" )]
		NetTcp = 1,

		[Browsable( true )]
		[LocalizedDescription( "POSClientLanTransport_Http" )]
		Http = 2,
	} // public enum POSClientLanTransport
} // namespace Galviren.Devices.ServerService
