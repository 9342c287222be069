/*
 * Reads Remote Desktop (Terminal Services) session data by P/Invoke into wtsapi32.dll. It can
 * enumerate the sessions on a named server, or return the user name, session id and client address
 * of the session the process runs in. Each native query returns an API-allocated buffer, which is
 * copied into managed values with Marshal and then released with WTSFreeMemory. Client addresses
 * are decoded from a fixed 20-byte layout: IPv4 from bytes 2 to 5, IPv6 from bytes 2 to 17.
 * ListSessions opens and closes its own server handle, while the current-session methods pass
 * IntPtr.Zero with the current session id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.ServerService
{
    public class TSManager
    {
        /// <summary>
        /// Passed as the session id together with a zero server handle to query the session the
        /// calling process belongs to.
        /// </summary>
        public const Int32 WTS_CURRENT_SESSION = -1;

        public struct TsSession
        {
            public Int32 SessionID;
            public string StationName;
            public string ConnectionState;
            public string UserName;
            public string DomainName;
            public string ClientName;
            public string IpAddress;
        }

        /// <summary>
        /// Member order matters: values go to WTSQuerySessionInformation by ordinal, so inserting
        /// or reordering members would query a different info class.
        /// </summary>
        public enum WTS_INFO_CLASS
        {
            WTSInitialProgram,
            WTSApplicationName,
            WTSWorkingDirectory,
            WTSOEMId,
            WTSSessionId,
            WTSUserName,
            WTSWinStationName,
            WTSDomainName,
            WTSConnectState,
            WTSClientBuildNumber,
            WTSClientName,
            WTSClientDirectory,
            WTSClientProductId,
            WTSClientHardwareId,
            WTSClientAddress,
            WTSClientDisplay,
            WTSClientProtocolType
        }

        /// <summary>
        /// Also matched to the native connect state by ordinal; ListSessions prints the member
        /// name, for example WTSActive for 0.
        /// </summary>
        public enum WTS_CONNECTSTATE_CLASS
        {
            WTSActive,
            WTSConnected,
            WTSConnectQuery,
            WTSShadow,
            WTSDisconnected,
            WTSIdle,
            WTSListen,
            WTSReset,
            WTSDown,
            WTSInit
        }

        /// <summary>
        /// Sequential layout mirrors one native entry, and ListSessions strides through the
        /// returned array by Marshal.SizeOf of this struct, so its fields must match the native
        /// entry exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WTS_SESSION_INFO
        {
            public Int32 SessionID;
            [MarshalAs(UnmanagedType.LPStr)]
            public String pWinStationName;
            public WTS_CONNECTSTATE_CLASS State;
        }

        /// <summary>
        /// No CharSet is given, so the default ANSI marshaling applies and the runtime binds to the
        /// ANSI variants, which matches the LPStr fields and the PtrToStringAnsi reads below.
        /// </summary>
        [DllImport("wtsapi32.dll")]
        private static extern IntPtr WTSOpenServer([MarshalAs(UnmanagedType.LPStr)]String pServerName);

        [DllImport("wtsapi32.dll")]
        private static extern void WTSCloseServer(IntPtr hServer);

        /// <summary>
        /// Returns nonzero on success; ListSessions passes Reserved 0 and Version 1, and receives
        /// the array pointer and entry count through the ref parameters.
        /// </summary>
        [DllImport("wtsapi32.dll")]
        private static extern Int32 WTSEnumerateSessions(
                IntPtr hServer,
                [MarshalAs(UnmanagedType.U4)] Int32 Reserved,
                [MarshalAs(UnmanagedType.U4)] Int32 Version,
                ref IntPtr ppSessionInfo,
                [MarshalAs(UnmanagedType.U4)] ref Int32 pCount);

        [DllImport("Wtsapi32.dll")]
        public static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, WTS_INFO_CLASS wtsInfoClass, out IntPtr ppBuffer, out uint pBytesReturned);

        [DllImport("wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr pMemory);

        /// <summary>
        /// A family code followed by 20 raw bytes, in which the address itself starts at offset 2.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WTS_CLIENT_ADDRESS
        {
            public int AddressFamily;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] Address;       // client's IP address.
        }

        public static IntPtr OpenServer(String Name)
        {
            IntPtr server = WTSOpenServer(Name);
            return server;
        }
        public static void CloseServer(IntPtr ServerHandle)
        {
            WTSCloseServer(ServerHandle);
        }

        public static List<String> ListSessions(String ServerName)
        {
            IntPtr server = IntPtr.Zero;
            List<String> ret = new List<string>();
            server = OpenServer(ServerName);
            try
            {
                IntPtr ppSessionInfo = IntPtr.Zero;

                Int32 count = 0;
                Int32 retval = WTSEnumerateSessions(server, 0, 1, ref ppSessionInfo, ref count);
                // Entries lie back to back, so this size is the stride from one entry to the next.
                Int32 dataSize = Marshal.SizeOf(typeof(WTS_SESSION_INFO));

                Int64 current = ppSessionInfo.ToInt64();

                if (retval != 0)
                {
                    for (Int32 i = 0; i < count; i++)
                    {
                        // Copies the entry at current, including its station name string, before
                        // current advances.
                        WTS_SESSION_INFO si = (WTS_SESSION_INFO)Marshal.PtrToStructure((System.IntPtr)current, typeof(WTS_SESSION_INFO));
                        current += dataSize;

                        uint bytes = 0;  // ip adress
                        TsSession se = new TsSession();
                        IntPtr sessionInformation = IntPtr.Zero;
                        // If this per-session query fails, IpAddress stays null and the line ends
                        // after the two spaces.
                        if (WTSQuerySessionInformation(server,si.SessionID, WTS_INFO_CLASS.WTSClientAddress, out sessionInformation, out bytes))
                        {
                            WTS_CLIENT_ADDRESS clAddress = new WTS_CLIENT_ADDRESS();
                            clAddress = (WTS_CLIENT_ADDRESS)Marshal.PtrToStructure(sessionInformation, clAddress.GetType());
                            // The buffer is freed right after the copy; clAddress holds its own
                            // managed array, so reading Address afterwards does not touch native
                            // memory.
                            WTSFreeMemory(sessionInformation);
                            // The native family code is cast directly, so its numbers must equal
                            // System.Net.Sockets.AddressFamily: 2 for IPv4, 23 for IPv6.
                            AddressFamily addFamily = (AddressFamily)clAddress.AddressFamily;
                            if (addFamily == AddressFamily.InterNetworkV6)
                            {
                                se.IpAddress = new System.Net.IPAddress(clAddress.Address.Skip(2).Take(16).ToArray()).ToString();
                            }
                            else if (addFamily == AddressFamily.InterNetwork)
                            {
                                // With Address starting 0,0,192,168,1,10 this yields 192.168.1.10.
                                se.IpAddress = clAddress.Address[2].ToString() + "." + clAddress.Address[3].ToString() + "." + clAddress.Address[4].ToString() + "." + clAddress.Address[5].ToString();
                            }
                            // Runs for any family, so an unrecognised one gives just a space and
                            // its name, e.g. " Unspecified".
                            se.IpAddress += " " + addFamily.ToString();
                        }


                        ret.Add(si.SessionID.ToString() + " " + si.State.ToString() + " " + si.pWinStationName + "  " + se.IpAddress);
                    }
                    // Freed once after the loop, since every entry and its station name were
                    // already copied out.
                    WTSFreeMemory(ppSessionInfo);
                }
            }
            finally
            {
                // Runs even when marshaling throws, so the handle from OpenServer is always
                // closed.
                CloseServer(server);
            }
            return ret;
        }


        /// <summary>
        /// Returns the user name of the caller's session, or an empty string when the query fails.
        /// </summary>
        public string GetCurrentUserName()
        {

            uint strLength;
            IntPtr addr;
            var isSuccess = WTSQuerySessionInformation(IntPtr.Zero, WTS_CURRENT_SESSION, WTS_INFO_CLASS.WTSUserName, out addr, out strLength);

            if (isSuccess)
            {
                // strLength counts bytes including the terminating null, so a 4-letter name
                // arrives as 5 bytes ending in \0, which the Replace below strips.
                string daddyUsername = Marshal.PtrToStringAnsi(addr, (int)strLength);
                WTSFreeMemory(addr);
                daddyUsername = daddyUsername.Replace("\0", "").Trim();
                return daddyUsername;
            }

            return "";
        }

        /// <summary>
        /// Returns the caller's session id, or null when the query fails.
        /// </summary>
        public int? GetCurrentSessionId()
        {

            uint strLength;
            IntPtr addr;
            var isSuccess = WTSQuerySessionInformation(IntPtr.Zero, WTS_CURRENT_SESSION, WTS_INFO_CLASS.WTSSessionId, out addr, out strLength);

            if (isSuccess)
            {
                // The buffer holds an unsigned 32-bit id; Convert.ToInt32 throws OverflowException
                // for a value above Int32.MaxValue.
                int sessionId = Convert.ToInt32(Marshal.PtrToStructure(addr, typeof(UInt32)));
                WTSFreeMemory(addr);
                return Convert.ToInt32(sessionId);
            }

            return null;
        }


        /// <summary>
        /// Returns the current session's client address and family, or null when the query fails or
        /// the family is neither IPv4 nor IPv6.
        /// </summary>
        public ClientAddress GetCurrentClientAddress()
        {

            uint bytes = 0; // Nechat je tam bytes aj ked sa to nepouziva.
            IntPtr sessionInformation = IntPtr.Zero;

            var isSuccess = WTSQuerySessionInformation(IntPtr.Zero, WTS_CURRENT_SESSION, WTS_INFO_CLASS.WTSClientAddress, out sessionInformation, out bytes);

            if (isSuccess)
            {
                WTS_CLIENT_ADDRESS clAddress = new WTS_CLIENT_ADDRESS();
                clAddress = (WTS_CLIENT_ADDRESS)Marshal.PtrToStructure(sessionInformation, clAddress.GetType());
                WTSFreeMemory(sessionInformation);
                AddressFamily addFamily = (AddressFamily)clAddress.AddressFamily;
                if (addFamily == AddressFamily.InterNetworkV6)
                {
                    // Lowercased so WCFClient.GetNewClient can compare it with the lowercased
                    // configured server address.
                    string addr = new System.Net.IPAddress(clAddress.Address.Skip(2).Take(16).ToArray()).ToString().ToLower();
                    return new ClientAddress() { AddressFamily = addFamily, Address = addr };
                }
                else if (addFamily == AddressFamily.InterNetwork)
                {
                    ClientAddress addr = new ClientAddress();
                    addr.AddressFamily = addFamily;
                    addr.Address = clAddress.Address[2].ToString() + "." + clAddress.Address[3].ToString() + "." + clAddress.Address[4].ToString() + "." + clAddress.Address[5].ToString();
                    return addr;
                }
                return null;
            }

            return null;
        }

        /// <summary>
        /// Address holds dotted IPv4 or IPv6 text, depending on AddressFamily.
        /// </summary>
        public class ClientAddress
        {
            public string Address { get; set; }
            public AddressFamily AddressFamily { get; set; }
        }
    }


}
