using System.Reflection;
using System.Runtime.CompilerServices;

namespace Tools
{
    public static class VersionDll
    {
        /// <summary>The version of the assembly that calls this.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMyDllVersion() => Assembly.GetCallingAssembly().GetName().Version.ToString();
    }
}
