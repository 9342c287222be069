namespace Tools
{
    public static class DateTimeExtensions
    {
        /// <summary>Seconds since 1970-01-01 UTC (Unix time) of the given time.</summary>
        public static double GetSeconds(this DateTime date) => (date.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }
}
