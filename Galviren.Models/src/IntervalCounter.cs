/*
 * Keeps a running decimal total that starts again from zero once the local clock enters a new day,
 * month or year. The bucket key is the first moment of the current period. Add compares that key
 * with the key of DateTime.Now before adding, so a reset only happens when the next amount
 * arrives. Serialize and Deserialize save and restore the key and total as one line of text.
 */
using Tools;

namespace Galviren
{
    public class IntervalCounter
    {
        public enum IntervalType
        {
            Day,
            Month,
            Year
        }

        private readonly IntervalType _intervalType;
        private DateTime _intervalKey;
        private decimal _value;

        public IntervalCounter(IntervalType intervalType)
        {
            _intervalType = intervalType;
            _intervalKey = GetBucketKey(DateTime.Now);
        }

        public void Add(decimal amount)
        {
            var now = DateTime.Now;
            var key = GetBucketKey(now);

            // CurrentValue read after a period has ended still shows the old total until the next
            // Add replaces it.
            if (key != _intervalKey)
            {
                // Nuevo intervalo → reset
                _intervalKey = key;
                _value = 0;
            }

            _value += amount;
        }

        public decimal CurrentValue => _value;

        public DateTime CurrentInterval => _intervalKey;

        public string Serialize()
        {
            // Produces text like yyyy-MM-dd|12.5; a comma decimal separator is turned into a dot
            // so the stored total reads the same under any culture.
            return $"{_intervalKey:yyyy-MM-dd}|{_value.ToString().Replace(',','.')}";
        }

        public void Deserialize(string data)
        {
            var parts = data.Split('|');
            // Text that cannot be split into two parts or has an unreadable date gives an empty
            // counter for the current period.
            if (parts.Length == 2 && DateTime.TryParse(parts[0], out var date))
            {
                _intervalKey = GetBucketKey(date);
                _value = parts[1].ToDecimal(0) ?? 0;
            }
            else
            {
                _intervalKey = GetBucketKey(DateTime.Now);
                _value = 0;
            }
        }

        private DateTime GetBucketKey(DateTime dt)
        {
            return _intervalType switch
            {
                IntervalType.Day => dt.Date,
                IntervalType.Month => new DateTime(dt.Year, dt.Month, 1),
                IntervalType.Year => new DateTime(dt.Year, 1, 1),
                _ => throw new NotSupportedException()
            };
        }
    }
}
