namespace Galviren
{
    /// <summary>
    /// Argumenty události <see cref="IWeight.WeightReceived"/>
    /// </summary>
    /// <param name="Weight">Doručená hmotnost</param>
    public sealed record WeightReceivedEventArgs(string Weight);
}
