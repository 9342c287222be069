namespace Tools
{
    /// <summary>Imported by 008 mDNSService (using static); no member is called.</summary>
    public static class DebugTools { }
}
