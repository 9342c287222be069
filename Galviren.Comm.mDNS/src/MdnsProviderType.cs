/*
 * Chooses an mDNS provider kind; Auto is zero, so it is the default value.
 */
namespace Galviren.Comm.mDNS
{
	public enum MdnsProviderType
	{
		Auto = 0,
		AndroidNsd = 1,
		Multicast = 2
	}
}
