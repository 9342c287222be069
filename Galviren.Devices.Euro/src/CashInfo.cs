using System.ComponentModel;

namespace Galviren.Devices.Euro
{
    /// <summary>
    /// Parameters of the register (answer to Commnad.ReadInfo). The register's layout is not known; this one is
    /// shared with the stand-in (stubs/Euro): PLU count (2 bytes), DPT count, PLU name length, barcode length
    /// (BCD bytes), journal present (0/1), journal size (4 bytes), free journal (4 bytes), protocol version
    /// (2 bytes, e.g. 410 = 4.10); numbers little-endian.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CashInfo
    {
        public CashInfo(List<int> data)
        {
            CountPlu = clsComm.GetInt(data[0], data[1]);
            CountDpt = data[2];
            LengthPluName = data[3];
            LengthBarCode = data[4];
            Journal = data[5] != 0;
            JournalMemorySize = (int)clsComm.GetDouble(data, 6, 4);
            FreeJournalMemorySize = (int)clsComm.GetDouble(data, 10, 4);
            ProtocolVersion = clsComm.GetInt(data[14], data[15]);
        }

        public int CountPlu { get; }
        public int CountDpt { get; }
        public int LengthPluName { get; }
        public int LengthBarCode { get; }
        public bool Journal { get; }
        public int JournalMemorySize { get; }
        public int FreeJournalMemorySize { get; }
        public int ProtocolVersion { get; }

        public override string ToString() => $"PLU {CountPlu}, DPT {CountDpt}, v{ProtocolVersion}";
    }

    /// <summary>
    /// Fiscal counters of the register (answer to Commnad.ReadFiscalInfo, protocol 409 and newer): last bill
    /// number and last day report number, 4 bytes each, little-endian (layout shared with the stand-in).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CashFiscalInfo
    {
        public CashFiscalInfo(List<int> data)
        {
            LastBillNo = (int)clsComm.GetDouble(data, 0, 4);
            LastDayReportNo = (int)clsComm.GetDouble(data, 4, 4);
        }

        public int LastBillNo { get; }
        public int LastDayReportNo { get; }
    }
}
