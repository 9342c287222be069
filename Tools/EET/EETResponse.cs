namespace Tools.EET.Data
{
    /// <summary>Sales regime of the EET interface (attribute rezim): 0 regular, 1 simplified.</summary>
    public enum EETMod
    {
        Bezny = 0,
        Zjednoduseny = 1
    }
}

namespace Tools.EET.Response
{
    /// <summary>What the EET service answered: FIK (Potvrzeni), or an error (Chyba), or nothing in time.</summary>
    public class EETResponse
    {
        public string FIK { get; set; }
        public string BKP { get; set; }
        public string PKP { get; set; }
        public EEOdpovedChyba Error { get; set; }
        public bool IsTimeout { get; set; }
        public string DebugRequestData { get; set; }
        public string DebugResponseData { get; set; }
    }

    /// <summary>The Chyba element of the answer: code (kod) and text; code 0 is the success of a verification (overeni) message.</summary>
    public class EEOdpovedChyba
    {
        public enum EETErrorType
        {
            NoError = 0,
            ServerError = 1,
            CommunicationError = 2
        }

        public string Text { get; set; }
        public int Code { get; set; }
        public EETErrorType ErrorType { get; set; }
    }
}
