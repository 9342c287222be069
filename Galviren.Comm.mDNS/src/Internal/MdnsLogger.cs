namespace Galviren.Comm.mDNS.Internal
{
  /// <summary>
  /// mDNS diagnostics. The "mDNS" debug flag only decides whether Debug-level
  /// entries are written; it never silences the Always-level lines (provider
  /// selection / startup). Everything written here is forwarded to the server
  /// log through GlobalGalviren.ServerManager.LogAction.
  /// </summary>
  internal static class MdnsLogger
  {
    public enum LogLevel
    {
      Always,
      Debug
    }

    public static void Log(string message, LogLevel level = LogLevel.Always)
    {
      // Debug messages are written only when the "mDNS" debug flag is set.
      if (level == LogLevel.Always || GlobalGalviren.IsDebugParams("mDNS"))
        GlobalGalviren.ServerManager.LogAction(message);
    }

    public static void LogAlways(string message)
    {
      Log(message, LogLevel.Always);
    }

    public static void LogDebug(string message)
    {
      Log(message, LogLevel.Debug);
    }
  }
}
