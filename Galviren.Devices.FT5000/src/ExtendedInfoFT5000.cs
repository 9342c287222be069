/*
 * Holds one snapshot of printer and device status as plain read/write properties with no logic of
 * its own. Each property only stores and returns its backing field, so a value stays whatever the
 * caller last assigned. Until something is set, the strings are null, the flags false and the
 * counts zero. The class has no access modifier, so it is internal to its assembly, and
 * ComVisible(false) keeps it out of COM exposure.
 */
using System.Runtime.InteropServices;

namespace Galviren.Devices.FT5000
{
    /// <summary>
    /// Hidden from COM even if the assembly itself is marked visible, so only .NET callers in this
    /// assembly can use it.
    /// </summary>
    [ComVisible(false)]
    class ExtendedInfoFT5000
    {
        /// <summary>
        /// The backing fields are never initialised, so a freshly created instance reports null
        /// text and false for every flag until a reader fills them in.
        /// </summary>
        private string memorySN;
        private string printerType;
        private string printerState;
        private bool printerBusy;
        private bool printerPE;
        private bool printerACK;
        private bool printerOk;
        private bool saleInProgress;
        private bool testMode;
        private bool fmActive;
        private bool displayDtr;
        private int countRestDayReport;
        private int countRestBills;

        public string MemorySN
        {
            get { return memorySN; }
            set { memorySN = value; }
        }
  

        public string PrinterType
        {
            get { return printerType; }
            set { printerType = value; }
        }
  

        public string PrinterState
        {
            get { return printerState; }
            set { printerState = value; }
        }
  

        public bool PrinterBusy
        {
            get { return printerBusy; }
            set { printerBusy = value; }
        }
  

        public bool PrinterPE
        {
            get { return printerPE; }
            set { printerPE = value; }
        }
  

        public bool PrinterACK
        {
            get { return printerACK; }
            set { printerACK = value; }
        }
  

        public bool PrinterOk
        {
            get { return printerOk; }
            set { printerOk = value; }
        }
  

        public bool SaleInProgress
        {
            get { return saleInProgress; }
            set { saleInProgress = value; }
        }
  

        public bool TestMode
        {
            get { return testMode; }
            set { testMode = value; }
        }
  

        public bool FMActive
        {
            get { return fmActive; }
            set { fmActive = value; }
        }

        public bool DisplayDtr
        {
            get { return displayDtr; }
            set { displayDtr = value; }
        }
  

        /// <summary>
        /// Accepts any integer; nothing here rejects negative or oversized counts, so range checks
        /// must happen where the value is read from the device.
        /// </summary>
        public int CountRestDayReport
        {
            get { return countRestDayReport; }
            set { countRestDayReport = value; }
        }
  

        public int CountRestBills
        {
            get { return countRestBills; }
            set { countRestBills = value; }
        }
    }
}
