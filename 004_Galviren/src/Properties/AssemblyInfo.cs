using System.Reflection;

// The version LAN peers compare (POSClient.RequiredServerVersion; device lists come from servers >= 1.4).
[assembly: AssemblyVersion("1.6.110.0")]
