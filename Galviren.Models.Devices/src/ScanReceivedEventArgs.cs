namespace Galviren
{
    /// <summary>
    /// Argumenty události <see cref="IScanner.ScanReceived"/>
    /// </summary>
    /// <param name="Code">Doručený kód</param>
    public sealed record ScanReceivedEventArgs(string Code);
}
