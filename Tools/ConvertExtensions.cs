namespace Tools
{
    /// <summary>
    /// Value conversions called as extension methods; a value that does not convert gives the default.
    /// </summary>
    public static class ConvertExtensions
    {
        /// <summary>A DateTimeOffset gives its local time; text is read in the current culture.</summary>
        public static DateTime? ToDateTime(this object value, DateTime? defaultValue = null)
        {
            if (value is DateTime dt) return dt;
            if (value is DateTimeOffset dto) return dto.LocalDateTime;
            return DateTime.TryParse(value?.ToString(), out var parsed) ? parsed : defaultValue;
        }
    }
}
