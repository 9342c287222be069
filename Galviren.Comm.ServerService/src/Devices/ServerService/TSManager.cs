/*
 * Queries Windows Remote Desktop Services through wtsapi32 P/Invoke. ListSessions opens the named
 * server, turns every session into a text line with its client address, and closes the handle in a
 * finally block. The instance methods read the user name, session id and client address of the
 * calling session on the local server. Every native buffer is copied into managed values before
 * WTSFreeMemory releases it. IPv4 and IPv6 addresses are decoded from the fixed byte array of
 * WTS_CLIENT_ADDRESS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Galviren.Devices.ServerService
{
    public class TSManager
    {
        /// <summary>
        /// Passed as the session id together with a zero server handle, this makes
        /// WTSQuerySessionInformation read the session the calling process runs in on the local
        /// server.
        /// </summary>
        public const int WTS_CURRENT_SESSION = -1;
        public enum WTS_CONNECTSTATE_CLASS { WTSActive, WTSConnected, WTSConnectQuery, WTSShadow, WTSDisconnected, WTSIdle, WTSListen, WTSReset, WTSDown, WTSInit }
        public enum WTS_INFO_CLASS
        {
            WTSInitialProgram = 0,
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
            WTSClientProtocolType,
        }

        /// <summary>
        /// ListSessions fills only IpAddress of this struct; the other fields are not set here.
        /// </summary>
        public struct TsSession
        {
            public int SessionID;
            public string StationName;
            public string ConnectionState;
            public string UserName;
            public string DomainName;
            public string ClientName;
            public string IpAddress;
        }
        /// <summary>
        /// Mirrors one element of the native session array. Its Marshal.SizeOf size is the stride
        /// ListSessions uses to walk that array, so field order and types must match the native
        /// layout. The station name is read as ANSI, matching the default ANSI binding of the
        /// imports.
        /// </summary>
        private struct WTS_SESSION_INFO
        {
            public int SessionID;

            [MarshalAs(UnmanagedType.LPStr)]
            public string pWinStationName;

            public WTS_CONNECTSTATE_CLASS State;
        }

        [DllImport("wtsapi32.dll", EntryPoint = "WTSOpenServer")]
        static extern IntPtr WTSOpenServer([MarshalAs(UnmanagedType.LPStr)] String pServerName);

        [DllImport("wtsapi32.dll", EntryPoint = "WTSCloseServer")]
        static extern void WTSCloseServer(IntPtr hServer);

        [DllImport("wtsapi32.dll", EntryPoint = "WTSEnumerateSessions")]
        static extern int WTSEnumerateSessions(
            IntPtr hServer,
            [MarshalAs(UnmanagedType.U4)] Int32 Reserved,
            [MarshalAs(UnmanagedType.U4)] Int32 Version,
            ref IntPtr ppSessionInfo,
            [MarshalAs(UnmanagedType.U4)] ref Int32 pCount);

        [DllImport("Wtsapi32.dll", EntryPoint = "WTSQuerySessionInformation")]
        public static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, WTS_INFO_CLASS wtsInfoClass, out IntPtr ppBuffer, out uint pBytesReturned);

        [DllImport("wtsapi32.dll", EntryPoint = "WTSFreeMemory")]
        static extern void WTSFreeMemory(IntPtr pMemory);

        [StructLayout(LayoutKind.Sequential)]
        private struct WTS_CLIENT_ADDRESS
        {
            public Int32 AddressFamily;
            /// <summary>
            /// Marshalled inline as 20 bytes after the 4-byte family, so PtrToStructure reads the
            /// whole record. An IPv4 address sits in bytes 2 to 5 and an IPv6 address in bytes 2 to
            /// 17.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] Address;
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

        public static List<string> ListSessions(String ServerName)
        {
            IntPtr server = IntPtr.Zero;
            List<string> ret = new List<string>();

            server = OpenServer(ServerName);
            try
            {
                IntPtr ppSessionInfoPtr = IntPtr.Zero;

                Int32 count = 0;
                // A nonzero return means success. The session count and a pointer to a contiguous
                // native array come back through the ref arguments, and that array is freed once
                // after the loop.
                Int32 retval = WTSEnumerateSessions(server, 0, 1, ref ppSessionInfoPtr, ref count);
                Int32 dataSize = Marshal.SizeOf(typeof(WTS_SESSION_INFO));

                Int64 current = (Int64)ppSessionInfoPtr;

                if (retval != 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        WTS_SESSION_INFO si = (WTS_SESSION_INFO)Marshal.PtrToStructure((System.IntPtr)current, typeof(WTS_SESSION_INFO));
                        current += dataSize;

                        UInt32 bytes_returned = 0;
                        TsSession ts;
                        ts = new TsSession();

                        IntPtr ppBuffer = IntPtr.Zero;
                        // When this query fails, IpAddress stays null and the line ends with empty
                        // text after the two spaces.
                        if (WTSQuerySessionInformation(server, si.SessionID, WTS_INFO_CLASS.WTSClientAddress, out ppBuffer, out bytes_returned))
                        {
                            WTS_CLIENT_ADDRESS adr;
                            adr = new WTS_CLIENT_ADDRESS();
                            adr = (WTS_CLIENT_ADDRESS)Marshal.PtrToStructure(ppBuffer, adr.GetType());
                            WTSFreeMemory(ppBuffer);
                            AddressFamily AdressFamily = (AddressFamily)adr.AddressFamily;

                            //ipv6
                            if (AdressFamily == AddressFamily.InterNetworkV6)
                            {
                                // Builds eight hex groups from bytes 2 to 17, each from two bytes
                                // high byte first and without leading zeros: 0x20,0x01 gives
                                // "2001" and 0x00,0x0d gives "d".
                                ts.IpAddress = String.Join(":", Enumerable.Range(0, 8).Select(i => { return String.Format("{0:x}", (adr.Address[2 + 2 * i] << 8) | adr.Address[3 + 2 * i]); }).ToArray());
                            }
                            //ipv4
                            else if (AdressFamily == AddressFamily.InterNetwork)
                            {
                                ts.IpAddress = adr.Address[2] + "." + adr.Address[3] + "." + adr.Address[4] + "." + adr.Address[5];
                            }

                            // For a family other than these two, only the family name follows the
                            // space.
                            ts.IpAddress += " " + AdressFamily.ToString();
                        }
                        ret.Add(si.SessionID.ToString() + " " + si.State.ToString() + " " + si.pWinStationName + "  " + ts.IpAddress);
                    }
                    WTSFreeMemory(ppSessionInfoPtr);
                }
            }
            finally
            {
                CloseServer(server);
            }
            return ret;
        }

        public string GetCurrentUserName()
        {
            uint bytes_returned;
            IntPtr UserName;

            bool found = WTSQuerySessionInformation(new System.IntPtr(0), WTS_CURRENT_SESSION, WTS_INFO_CLASS.WTSUserName, out UserName, out bytes_returned);

            if (found)
            {
                // The byte count includes the terminating null, so null characters are removed
                // before trimming. On failure the method returns an empty string.
                string name = Marshal.PtrToStringAnsi(UserName, (Int32)bytes_returned).Replace("\0", "").Trim();
                WTSFreeMemory(UserName);
                return name;
            }

            return "";
        }

        public int? GetCurrentSessionId()
        {
            uint bytes_returned;
            IntPtr SessionId;

            bool found = WTSQuerySessionInformation(new System.IntPtr(0), WTS_CURRENT_SESSION, WTS_INFO_CLASS.WTSSessionId, out SessionId, out bytes_returned);

            if (found)
            {
                // The buffer holds an unsigned 32-bit id, and Convert.ToInt32 throws
                // OverflowException for values above Int32.MaxValue. Returns null when the query
                // fails.
                int id = Convert.ToInt32(Marshal.PtrToStructure(SessionId, typeof(UInt32)));
                WTSFreeMemory(SessionId);
                return id;
            }
            return null;
        }

        public class ClientAddress
        {
            public String Address { get; set; }
            public AddressFamily AddressFamily { get; set; }
        }

        /// <summary>
        /// Metoda vráti IP adresu 
        /// </summary>
        /// <returns>IP adresa. Ak sa nepodari zistit, tak null</returns>
        public ClientAddress GetCurrentClientAddress()
        {
            uint bytes_returned;
            IntPtr ttt;
            // Decodes the client address with the same byte rules as ListSessions. Returns null
            // when the query fails or the family is neither IPv4 nor IPv6. The IPv6 text is lower
            // case, like the configured server IP that WCFClient compares it with.
            bool found = WTSQuerySessionInformation(new System.IntPtr(0), WTS_CURRENT_SESSION, WTS_INFO_CLASS.WTSClientAddress, out ttt, out bytes_returned);

            if (found)
            {
                WTS_CLIENT_ADDRESS adr;
                adr = new WTS_CLIENT_ADDRESS();
                adr = (WTS_CLIENT_ADDRESS)Marshal.PtrToStructure(ttt, adr.GetType());
                WTSFreeMemory(ttt);
                AddressFamily AdressFamily = (AddressFamily)adr.AddressFamily;
                //ipv6
                if (AdressFamily == AddressFamily.InterNetworkV6)
                {
                    return new ClientAddress { AddressFamily = AdressFamily, Address = String.Join(":", Enumerable.Range(0, 8).Select(i => { return String.Format("{0:x}", (adr.Address[2 + 2 * i] << 8) | adr.Address[3 + 2 * i]); }).ToArray()).ToLower() };
                }
                //ipv4
                else if (AdressFamily == AddressFamily.InterNetwork)
                {
                    return new ClientAddress { AddressFamily = AdressFamily, Address = adr.Address[2] + "." + adr.Address[3] + "." + adr.Address[4] + "." + adr.Address[5] };
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
    }    
}
