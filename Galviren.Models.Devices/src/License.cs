namespace Galviren
{
    /// <summary>
    /// A device licence read from its code (Core.LicenseWork): its type, expiry and check byte. ValidLicense
    /// checks it against the expected check byte and today's date.
    /// </summary>
    public class License
    {
        public License(string code, DateTime exspLicencia, byte hash, byte value1, LicenseState state, int exspInDays)
        {
            Code = code;
            ExspLicencia = exspLicencia;
            Hash = hash;
            Value1 = value1;
            State = state;
            ExspInDays = exspInDays;
        }

        public string Code { get; }

        /// <summary>The last day the licence is valid.</summary>
        public DateTime ExspLicencia { get; }

        /// <summary>The check byte read from the code.</summary>
        public byte Hash { get; }

        /// <summary>The licence type (device type it is for).</summary>
        public byte Value1 { get; }

        /// <summary>The application the code was read for.</summary>
        public byte AppId { get; set; }

        public LicenseState State { get; }

        /// <summary>Days left until the expiry (negative once expired).</summary>
        public int ExspInDays { get; }

        public bool IsValid => State.HasFlag(LicenseState.Valid);
        public bool IsError => State.HasFlag(LicenseState.Error);
        public bool IsExspired => State.HasFlag(LicenseState.Expired);
        public bool IsExspiring => State.HasFlag(LicenseState.Expiring);

        /// <summary>
        /// The licence checked: valid when its check byte is the expected one; expired after its last day,
        /// expiring when at most warnDays are left. A licence without a code is an error.
        /// </summary>
        public License ValidLicense(byte hash, int warnDays)
        {
            int days = (ExspLicencia.Date - DateTime.Today).Days;
            var state = LicenseState.None;
            if (string.IsNullOrEmpty(Code))
                state = LicenseState.Error;
            else
            {
                if (Hash == hash)
                    state |= LicenseState.Valid;
                if (days < 0)
                    state |= LicenseState.Expired;
                else if (days <= warnDays)
                    state |= LicenseState.Expiring;
            }
            return new License(Code, ExspLicencia, Hash, Value1, state, days) { AppId = AppId };
        }
    }
}
