/*
 * Contract for a disposable lock that is acquired, released and queried.
 */
using System;

namespace Galviren.Comm.mDNS.Internal
{
	interface IMulticastLockHolder : IDisposable
	{
		bool IsHeld { get; }
		void Acquire();
		void Release();
	}
}
