/*
 * Drives a fiscal cash register over a serial line with a line-based, tab-separated text protocol.
 * Each command goes out as one line and the device answers with one line: field 0 echoes the
 * command, field 2 is the result code, and data fields start at index 3. The Low* methods each
 * wrap one device command. Public members that talk to the device open a session with Connect, run
 * a sequence of Low calls and end with Disconnect in a finally block, which also closes the port.
 * Table records are read and written by field name after a header is set on the device, and that
 * header is cached in fields. VAT groups, units and departments are cached after the first read,
 * and the eKasa flag switches receipt, item and fiscal-info formats.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Galviren;
using Galviren.Comm;
using Galviren.Core;
using Galviren.Models.Devices;
using Tools;
using Tools.ComponentModel;
using Tools.Enums;
using Tools.Windows.Forms;

namespace Galviren.Devices.Euro
{
    using static EuroEKasa;

    /// <summary>
    /// Implements the cash, customer display and output driver contracts for one register. Customer
    /// display calls are passed on to other configured devices. Several ICash members only throw a
    /// not-supported message.
    /// </summary>
    [ComVisible(false)]
    public class EuroEKasa : ICash, ICustomerDisplay, IOutputDriver, IDisposable
    {
        /// <summary>
        /// The port behind every Send/Receive call. It is opened on demand by ComSendSequence and
        /// closed by Disconnect at the end of each session.
        /// </summary>
        GalvirenSerialPort serialPort;
        ConfigRegElcom config;
        bool connected;
        DeviceInfo deviceInfoData;
        int? lowCountPLU;
        /// <summary>
        /// Tracks which table's field list was last sent with SETHEAD. LowGetHeader and
        /// LowDisconnect reset it to None so the next record access sends the header again.
        /// </summary>
        EuroEKasa.Table lastHeaderTableType;
        /// <summary>
        /// The field list last sent with SETHEAD, without the table name. The record read path and
        /// the record write path both reuse it.
        /// </summary>
        List<string> lastHeaderList;
        /// <summary>
        /// Field count of the header built by the last LowSetRecord call. A cached header is reused
        /// for writing only while its length still equals this value.
        /// </summary>
        int lastHeaderLengthForSet;
        /// <summary>
        /// Field count of the full header fetched by the last LowGetRecord call. A cached header is
        /// reused for reading only while its length still matches.
        /// </summary>
        int lastHeaderLengthForGet;
        List<Unit> units;
        List<Dpt> dpts;
        /// <summary>
        /// Row count of the TAXGROUP table, read once with GETCOUNT. It is kept even when
        /// LowGetVatTable is asked to bypass its cache.
        /// </summary>
        int? maxVatCount;
        List<VatEntry> vatTable;

        /// <summary>
        /// When true, TestDevice also checks the device clock and reloads the device info. It
        /// starts true and is set true again by TestDevice(1).
        /// </summary>
        bool fullTest = true;
        int testDeviceMethodCounter;
        /// <summary>
        /// Becomes true after the clock check in TestDevice passes once. From then on that instance
        /// skips the check.
        /// </summary>
        bool datetimeControledOnce = false;

        /// <summary>
        /// The serial port is created only when the configuration is a ConfigRegElcom. It runs at
        /// 115200 baud, 8 data bits, no parity, one stop bit. The port is then opened once to drop
        /// any stale input and closed again. Errors during that step are swallowed, so the driver
        /// can be built while the device is off.
        /// </summary>
        public EuroEKasa(IConfigDevice configDevice)
        {
            if (configDevice is ConfigRegElcom)
            {
                var tmp = configDevice as ConfigRegElcom ?? new ConfigRegElcom();
                this.config = tmp;

                // The port name is built from the configured number, so Port 3 gives "COM3".
                this.SerialPort = new GalvirenSerialPort("COM" + this.Config.Port.ToString(),
                   115200,
                   Parity.None, 8, StopBits.One);
                this.SerialPort.ReadTimeout = tmp.ReadTimeout;
                // This must match the "\n" that SendCommand appends, because ComReceiveParams
                // reads one reply per ReadLine.
                this.SerialPort.NewLine = "\n";
            }
            try
            {
                ComClearButffer();
            }
            catch (Exception)
            {

            }
            finally
            {
                this.SerialPort.ClosePort(false);
            }
        }

        /// <summary>
        /// Compares the numeric value of the configured CashType with 11000. When true, this
        /// selects the eKasa forms of BEGINRECEIPT, SALEITEM, RETURNITEM and GETFISCALINFO, and
        /// adds the PLU special-regulation field.
        /// </summary>
        public bool eKasa => (int)this.Config.CashType > 11000;

        #region IOutputDriver
        /// <summary>
        /// Neither info object is built for this register, so callers of the IOutputDriver members
        /// get null.
        /// </summary>
        public InfoDevice GetDeviceInfo() => null;

        public InfoEKasa GetInfoEKasa() => null;
        #endregion

        #region properties
        public GalvirenSerialPort SerialPort { get => serialPort; set => serialPort = value; }

        public ConfigRegElcom Config { get => config; set => config = value; }

        public bool Connected { get => connected; set => connected = value; }

        /// <summary>
        /// The getter is lazy: on first use it sends GETDEVINFO. SendCommand connects on demand, so
        /// this also works before Connect. LowGetDeviceInfo assigns the result back through this
        /// setter.
        /// </summary>
        public DeviceInfo DeviceInfoData { get => deviceInfoData ?? (deviceInfoData = this.LowGetDeviceInfo()); set => deviceInfoData = value; }
        #endregion

        #region low
        /// <summary>
        /// PLU capacity from GETCOUNT, fetched on first use and then cached. Filters that test it
        /// once per item therefore query the device only once.
        /// </summary>
        int LowCountPLU => this.lowCountPLU ?? (this.lowCountPLU = LowGetRowsCount(Table.PLU)).Value;

        /// <summary>
        /// Opens the protocol session. The CONNECT line is resent once when the reply carries one
        /// particular result code. Any other error is rethrown to the caller.
        /// </summary>
        void LowConnect()
        {
            // Passing false keeps ComSendSequence from calling Connect, which would lead straight
            // back into this method.
            SendCommand(false, "CONNECT");
            try
            {
                ReceiveBool();
            }
            catch (FPException ex)
            {
                // Only this single code triggers the retry. If the second attempt also fails, its
                // exception propagates from the inner ReceiveBool.
                if (ex.FPErrorCode == "-2147024886")
                {
                    SendCommand(false, "CONNECT");
                    ReceiveBool();
                }
                else
                    throw ex;
            }

            // Set only after a successful reply. After a failed CONNECT, the next command tries to
            // connect again.
            this.Connected = true;
        }

        /// <summary>
        /// Marks the session closed and forgets the header cache before reading the reply. If the
        /// DISCONNECT reply is an error, the next session still resends SETHEAD.
        /// </summary>
        void LowDisconnect()
        {
            SendCommand("DISCONNECT");
            this.Connected = false;
            lastHeaderList = null;
            lastHeaderTableType = Table.None;
            ReceiveBool();
        }

        /// <summary>
        /// Success is simply a reply with result code "0". TestDevice uses this as its first sign
        /// that the device answers at all.
        /// </summary>
        void LowGetDeviceState()
        {
            SendCommand("GETDEVSTATE");
            ReceiveBool();
        }

        /// <summary>
        /// Expects at least six data fields in this order: type string, country, firmware, protocol
        /// version, fiscal flag and serial number. ReceivePars throws if the reply has fewer
        /// fields; extra fields are ignored.
        /// </summary>
        DeviceInfo LowGetDeviceInfo()
        {
            SendCommand("GETDEVINFO");
            var pars = ReceivePars(6);

            var info = new DeviceInfo
            {
                DeviceTypeStr = pars[0],
                CountryID = pars[1],
                FirmwareVersion = pars[2],
                ProtocolVersion = pars[3],
                IsFiscal = pars[4] == "F",
                SerialNumber = pars[5]
            };

            // Assigning through the property refreshes the cached copy, so the version checks
            // elsewhere see the newly read values.
            this.DeviceInfoData = info;

            return info;
        }

        /// <summary>
        /// The table is sent as its enum name, so Table.PLU goes out as "PLU". The first data field
        /// is parsed as an int, with 0 given as the default.
        /// </summary>
        int LowGetRowsCount(Table table)
        {
            SendCommand("GETCOUNT", table.ToString());
            return ReceivePar1().ToInt(0).Value;
        }

        /// <summary>
        /// Resets lastHeaderTableType first so that the following LowSetHeader for the same table
        /// cannot be skipped. This matters when the new list is a filtered or different header.
        /// </summary>
        List<string> LowGetHeader(Table table)
        {
            this.lastHeaderTableType = Table.None;
            SendCommand("GETHEAD", table.ToString());
            return ReceiveAllPars();
        }

        /// <summary>
        /// Sends SETHEAD with the table name followed by the field names. A null header does
        /// nothing. The list is copied, so later changes by the caller do not alter the cached
        /// header.
        /// </summary>
        void LowSetHeader(Table table, List<string> header)
        {
            if (header == null)
                return;
            header = GlobalGalviren.CloneList(header);
            // The skip test compares only the table and the field count, not the names. For
            // example, a 3-field PLU header already set is not resent for another 3-field PLU
            // list.
            if ((this.lastHeaderTableType == table) && (this.lastHeaderList != null) && (this.lastHeaderList.Count == header.Count))
                return;
            var list = GlobalGalviren.CloneList(header);
            list.Insert(0, table.ToString());
            SendCommand("SETHEAD", list.ToArray());
            ReceiveBool();

            this.lastHeaderTableType = table;
            this.lastHeaderList = header;
        }

        /// <summary>
        /// Writes a record from named values. The cached header is reused when it belongs to this
        /// table and has the length stored by the last write. Otherwise the full header is fetched,
        /// trimmed to the keys present in dataList, and sent. Values are then listed in header
        /// order. For example, header [PLU_PRICE, PLU_NAME, PLU_STOCK] with only price and name
        /// given becomes a two-field header and a two-value record. Because only the length is
        /// compared, repeated writes to one table are expected to pass the same key set.
        /// </summary>
        void LowSetRecord(Table table, int recordId, StringParameterList dataList)
        {
            var header = new List<string>();
            if ((this.lastHeaderTableType == table) && (this.lastHeaderLengthForSet == this.lastHeaderList.Count))
                header = this.lastHeaderList;
            else
            {
                header = LowGetHeader(table);
                header.RemoveAll(x => !dataList.ContainsKey(x, true));
                LowSetHeader(table, header);
                this.lastHeaderLengthForSet = header.Count;
            }

            var list = new List<string>();
            foreach (var itm in header)
            {
                // A key missing from dataList becomes an empty string. This can only happen when a
                // cached header from an earlier call is reused.
                list.Add(dataList.GetValue(itm, typeof(string), "").ToString());
            }

            LowSetRecord(table, recordId, list);
        }

        /// <summary>
        /// Both inserts go to index 0, so the finished line reads SETREC, table, record id, then
        /// the values in header order.
        /// </summary>
        void LowSetRecord(Table table, int recordId, List<string> data)
        {
            var list = GlobalGalviren.CloneList(data);
            list.Insert(0, recordId.ToString());
            list.Insert(0, table.ToString());
            SendCommand("SETREC", list.ToArray());
            ReceiveBool();
        }

        /// <summary>
        /// Sends RESETREC with the table, the starting record id and a count. The PLU code here
        /// always passes a count of 1 to clear one record.
        /// </summary>
        void LowResetRecord(Table table, int recordId, int count)
        {
            SendCommand("RESETREC", table.ToString(), recordId, count);
            ReceiveBool();
        }

        /// <summary>
        /// Reads one record and returns it as name/value pairs. Unlike the write path, the full
        /// unfiltered header is used. The shared cached list is reused only when its length still
        /// equals the full header length stored by the last read of this table.
        /// </summary>
        StringParameterList LowGetRecord(Table table, int recordId)
        {
            var header = new List<string>();
            if ((this.lastHeaderTableType == table) && (this.lastHeaderLengthForGet == this.lastHeaderList.Count))
                header = this.lastHeaderList;
            else
            {
                header = LowGetHeader(table);
                LowSetHeader(table, header);
                this.lastHeaderLengthForGet = header.Count;
            }

            SendCommand("GETREC", table.ToString(), recordId);
            var pars = ReceiveAllPars();

            // The reply must carry exactly one value per header field. Otherwise the error
            // includes both the expected field names and the received values as an inner message.
            if (pars.Count != header.Count)
                throw new MessageException(string.Format(Galviren.Properties.Resources.EuroCashError01, pars.Count, header.Count), TraceEventType.Error,
                    new MessageException($"Očakávaná hlavička: {string.Join(", ", header.ToArray())}, prijaté dáta {string.Join(", ", pars.ToArray())}"));

            var list = new StringParameterList();
            var i = 0;
            foreach (var itm in pars)
            {
                // Values are paired with field names by position, so the device's field order
                // defines the mapping.
                list.Add(header[i], itm, false);
                i++;
            }

            return list;
        }

        /// <summary>
        /// Sends CLEAR for a whole table and only checks that the reply signals success.
        /// </summary>
        void LowClear(Table table)
        {
            SendCommand("CLEAR", table.ToString());
            ReceiveBool();
        }

        /// <summary>
        /// Builds MAKEREPORT with the report type name followed by its parameters. For example,
        /// FISCAL_Z with "DAILY" is sent as "MAKEREPORT\tREQ\tFISCAL_Z\tDAILY\n".
        /// </summary>
        void LowMakeReport(ReportType reportType, params string[] parameters)
        {
            var ss = GlobalGalviren.CloneList(parameters.ToList());

            ss.Insert(0, reportType.ToString());
            SendCommand("MAKEREPORT", ss.Select(x => (object)x).ToArray());

            var tmpTimeout = this.SerialPort.ReadTimeout;
            // Printing a report takes longer than a normal reply, so the read timeout is raised to
            // 10 s. The finally block restores the previous value, even when the device reports an
            // error.
            this.SerialPort.ReadTimeout = 10000;
            try
            {
                ReceiveBool();
            }
            finally
            {
                this.SerialPort.ReadTimeout = tmpTimeout;
            }
        }

        /// <summary>
        /// Joins the DATE field (ddMMyy) and the TIME field (HHmm) into ten digits and parses them
        /// as ddMMyyHHmm. The device value therefore has no seconds. An unparseable value gives
        /// whatever ConvertToDateTime returns, which GetDateTime then unwraps.
        /// </summary>
        DateTime? LowGetDateTime()
        {
            var list = LowGetRecord(Table.DATETIME, 1);
            return ToolsLocal.ConvertToDateTime(list.GetValue("DATE") + list.GetValue("TIME"), "ddMMyyHHmm");
        }

        /// <summary>
        /// Sends only day, month, two-digit year, hour and minute, so the seconds of the given time
        /// are dropped. The named-field LowSetRecord trims the DATETIME header down to these two
        /// fields.
        /// </summary>
        void LowSetDateTime(DateTime time)
        {
            var list = new StringParameterList();

            list.Add("DATE", time.ToString("ddMMyy"), false);
            list.Add("TIME", time.ToString("HHmm"), false);

            LowSetRecord(Table.DATETIME, 1, list);
        }

        /// <summary>
        /// Reads the eight MEASUREUNIT records, numbered 1 to 8, and caches them. noCached discards
        /// the cache first. The cache is assigned only after the loop ends, so a cancellation
        /// through the progress check leaves the previous state unchanged.
        /// </summary>
        List<Unit> LowGetUnits(bool noCached)
        {
            if (noCached)
                units = null;
            if (units != null)
                return units;

            var result = new List<Unit>();
            Progress.ProgressForm.ProgressText = Galviren.Properties.Resources.UnitsReadingInProgress + "...";
            Progress.ProgressForm.ProgressMaximum =
                8;
            Progress.ProgressForm.ProgressValue = 0;
            for (int i = 1; i <= 8; i++)
            {
                // Throws when the user asked to close the progress form. This aborts the read
                // partway through.
                Progress.CheckReguestToCloseAndThrowException();
                Progress.ProgressForm.ProgressValue = i;

                var list = LowGetRecord(Table.MEASUREUNIT, i);

                var unit = new Unit();
                unit.RecNo = i;
                // A missing name becomes an empty string, so every slot from 1 to 8 produces a
                // Unit.
                unit.Text = list.GetValue("MEASUREUNIT_NAME", typeof(string), "").ToString();

                result.Add(unit);
            }
            units = result;

            return units;
        }


        /// <summary>
        /// Reads the twenty DPT records, numbered 1 to 20, with the same caching and cancellation
        /// behaviour as LowGetUnits. Each sales total stays null when the device omits that field.
        /// </summary>
        List<Dpt> LowGetDPT(bool noCached)
        {
            if (noCached)
                dpts = null;
            if (dpts != null)
                return dpts;

            var result = new List<Dpt>();
            Progress.ProgressForm.ProgressText = Galviren.Properties.Resources.DPTReadingInProgress + "...";
            Progress.ProgressForm.ProgressMaximum = 20;
            Progress.ProgressForm.ProgressValue = 0;
            for (int i = 1; i <= 20; i++)
            {
                Progress.CheckReguestToCloseAndThrowException();
                Progress.ProgressForm.ProgressValue = i;

                var list = LowGetRecord(Table.DPT, i);

                var dpt = new Dpt();
                dpt.RecNo = i;
                dpt.Text = list.GetValue("DPT_NAME", typeof(string), "").ToString();
                dpt.DaySaledQuantity = (decimal?)list.GetValue("DPT_DQUANTITY", typeof(decimal), null);
                dpt.DaySaledPrice = (decimal?)list.GetValue("DPT_DAMOUNT", typeof(decimal), null);
                dpt.MonthSaledQuantity = (decimal?)list.GetValue("DPT_MQUANTITY", typeof(decimal), null);
                dpt.MonthSaledPrice = (decimal?)list.GetValue("DPT_MAMOUNT", typeof(decimal), null);
                result.Add(dpt);
            }

            dpts = result;

            return dpts;
        }

        /// <summary>
        /// Loads the tax groups once and caches them. Every later call to LowGetVat, LowGetPLU and
        /// ReadDPH works from this list. The loop bound is the cached TAXGROUP row count, while the
        /// progress maximum is fixed at 8.
        /// </summary>
        List<VatEntry> LowGetVatTable(bool noCached)
        {
            if (noCached)
                vatTable = null;
            if (vatTable != null)
                return vatTable;

            var result = new List<VatEntry>();
            Progress.ProgressForm.ProgressText = Galviren.Properties.Resources.DPHReadingInProgress + "...";
            Progress.ProgressForm.ProgressMaximum = 8;
            Progress.ProgressForm.ProgressValue = 0;
            // The ??= expression sends GETCOUNT only on the first loop test of the first load.
            // Later tests and later loads use the stored count.
            for (int i = 1; i <= (this.maxVatCount ?? (this.maxVatCount = LowGetRowsCount(Table.TAXGROUP))); i++)
            {
                Progress.CheckReguestToCloseAndThrowException();
                Progress.ProgressForm.ProgressValue = i;

                result.Add(LowGetVatEntry(i));
            }

            this.vatTable = result;

            return this.vatTable;
        }

        /// <summary>
        /// Builds one VAT entry from its TAXGROUP record. Core.Country.MatchCountry chooses between
        /// two ways to get the type. The first casts the device's TAXGROUP_TYPE number to
        /// VatEntryType. The second derives it from the record number: records 1 to 3 are VAT and
        /// later ones TAXFREE.
        /// </summary>
        VatEntry LowGetVatEntry(int recNo)
        {
            var data = LowGetRecord(Table.TAXGROUP, recNo);

            var vatEntry = new VatEntry();
            vatEntry.VatId = recNo;

            vatEntry.VatType = Core.Country.MatchCountry(
                () => { return (VatEntryType)(int)data.GetValue("TAXGROUP_TYPE", typeof(int), 0); },
                () => { return recNo < 4 ? VatEntryType.VAT : VatEntryType.TAXFREE; }
                );

            // Stays null when the device leaves the rate out. LowGetVat skips rate-matching for
            // such entries, and ReadDPH shows them as 100.
            vatEntry.VatVal = (decimal?)data.GetValue("TAXGROUP_RATE", typeof(decimal), null);

            return vatEntry;
        }

        /// <summary>
        /// Converts a PLU record into a PLU object. The tax group id in PLU_TAXRATE is turned into
        /// a rate through the cached VAT table. For example, PLU_TAXRATE 2 with group 2 at rate 20
        /// gives DPH 20. A missing group or a null rate gives 0.
        /// </summary>
        PLU LowGetPLU(int recId)
        {
            var data = LowGetRecord(Table.PLU, recId);

            var plu = new PLU(this.Config.CashType);

            plu.Price = (decimal)data.GetValue("PLU_PRICE", typeof(decimal), 0);
            plu.Name = data.GetValue("PLU_NAME", typeof(string), "").ToString();
            plu.BarCode = data.GetValue("PLU_BARCODE", typeof(string), "").ToString();

            plu.DPH = LowGetVatTable(false).Where(x => x.VatId == data.GetValueInt("PLU_TAXRATE", 0)).Select(x => x.VatVal).FirstOrDefault() ?? 0;

            // The device numbers departments from 1, while PLU.Flag.DPT is zero-based. The flag
            // stores it one-based again, so LowSetPLU writes Flag.DPT back as read.
            plu.Flag.DPT = data.GetValueInt("PLU_DPT", 0).Value - 1;
            plu.Flag.UnitItem = data.GetValueInt("PLU_UNIT", 0).Value;
            plu.Flag.JoinPLU = data.GetValueInt("PLU_LINK", 0).Value;
            plu.Flag.SpecReg = data.GetValueInt("PLU_SPEC_REG", 0).Value;

            plu.PluNumber = recId;

            // PLU_OTHERPRICE 0 maps to SaleKind 2 and any other value maps to 3. LowSetPLU
            // reverses this, and there a SaleKind of 0 means the record is deleted.
            plu.Flag.SaleKind = data.GetValueInt("PLU_OTHERPRICE", 0).Value == 0 ? 2 : 3;
            plu.Flag.DescriptivePLU = data.GetValueInt("PLU_DESCRIPTOR", 0).Value == 1;
            plu.Flag.ReturnableContainer = data.GetValueInt("PLU_CONTAINER", 0).Value == 1;

            // Only models that keep stock on the device have a PLU_STOCK field. On other models
            // Quantity keeps the PLU constructor's value.
            if (this.pluIsStock)
                plu.Quantity = (decimal)data.GetValue("PLU_STOCK", typeof(decimal), 0);
            plu.TotalQuantity = (decimal)data.GetValue("PLU_QUANTITY", typeof(decimal), 0);
            plu.TotalSum = (decimal)data.GetValue("PLU_AMOUNT", typeof(decimal), 0);

            return plu;
        }

        /// <summary>
        /// Maximum PLU name length: 42 characters for the 150 Flexi and 80 models, 24 for the 50
        /// Cash, and 18 for all others.
        /// </summary>
        int pluNameMaxLength
        {
            get
            {       
                return this.is150Flexi || this.is80 ? 42 : this.is50Cash ? 24 : 18;
            }
        }

        /// <summary>
        /// The same models that allow long names also carry the PLU_STOCK field on read and write.
        /// </summary>
        bool pluIsStock => this.is150Flexi || this.is80;

        /// <summary>
        /// Two cash types each make up the 150 Flexi and 50 Cash families, while the 80 check
        /// matches one type.
        /// </summary>
        bool is150Flexi => this.Config.CashType == CashType.EuroF150Flexy || this.Config.CashType == CashType.EuroF150FlexyE;

        bool is50Cash => this.Config.CashType == CashType.EuroF50Cash || this.Config.CashType == CashType.EuroF50CashE;

        bool is80 => this.Config.CashType == CashType.EuroF80BE;

        /// <summary>
        /// Writes one PLU, or clears its record when SaleKind is 0. Any failure is rethrown with
        /// the PLU number and name, so a batch upload shows which item stopped it.
        /// </summary>
        void LowSetPLU(PLU plu)
        {
            try
            {
                if (plu.Flag.SaleKind == 0)
                    LowResetRecord(Table.PLU, plu.PluNumber, 1);
                else
                {
                    var list = new StringParameterList();

                    // Replacing the decimal comma with a dot keeps the price in dot form whatever
                    // the current culture. For example, "1,50" is sent as "1.50".
                    list.Add("PLU_PRICE", plu.Price.ToString().Replace(',', '.'), false);
                    list.Add("PLU_NAME", plu.Name.Length > this.pluNameMaxLength ? plu.Name.Substring(0, this.pluNameMaxLength) : plu.Name, false);

                    // Barcodes are cut to 18 characters. An empty barcode is sent as a string of
                    // thirteen zeros.
                    var bcode = plu.BarCode.Length > 18 ? plu.BarCode.Substring(0, 18) : plu.BarCode;
                    list.Add("PLU_BARCODE", string.IsNullOrEmpty(bcode) ? "0000000000000" : bcode, false);
                    var fExitIsContainer = plu.Flag.ReturnableContainer;
                    // A returnable container asks LowGetVat for the first CONTAINER group
                    // regardless of the rate. Any other PLU needs a VAT group whose rate equals
                    // DPH, or LowGetVat throws.
                    list.Add("PLU_TAXRATE", LowGetVat(plu.DPH, fExitIsContainer ? EuroEKasa.VatEntryType.CONTAINER : EuroEKasa.VatEntryType.VAT).VatId.ToString(), false);
                    // The special-regulation field exists only on eKasa devices. Sending it
                    // elsewhere would add a field that is missing from their header.
                    if (this.eKasa)
                        list.Add("PLU_SPEC_REG", $"{plu.Flag?.SpecReg ?? 0}", false);
                    list.Add("PLU_DPT", plu.Flag.DPT.ToString(), false);
                    list.Add("PLU_UNIT", plu.Flag.UnitItem.ToString(), false);
                    list.Add("PLU_LINK", plu.Flag.JoinPLU.ToString(), false);

                    // Reverses the mapping in LowGetPLU: SaleKind 2 is sent as 0 and anything else
                    // as 1.
                    list.Add("PLU_OTHERPRICE", (plu.Flag.SaleKind == 2 ? 0 : 1).ToString(), false);
                    list.Add("PLU_DESCRIPTOR", (plu.Flag.DescriptivePLU == true ? 1 : 0).ToString(), false);
                    list.Add("PLU_CONTAINER", (fExitIsContainer == true ? 1 : 0).ToString(), false);
                    // Stock is sent only where pluIsStock holds, using the same comma-to-dot
                    // conversion as the price.
                    if (this.pluIsStock)
                        list.Add("PLU_STOCK", plu.Quantity.ToString().Replace(',', '.'), false);

                    LowSetRecord(Table.PLU, plu.PluNumber, list);
                }
            }
            catch (Exception ex)
            {
                throw new MessageException($"PLU {plu.PluNumber} '{plu.Name}': {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Reads the three rounding settings from PRICECONFIG record 1. Any missing field becomes
        /// 0.
        /// </summary>
        PriceConfig LowGetPriceConfig()
        {
            var data = LowGetRecord(Table.PRICECONFIG, 1);

            var priceConfig = new PriceConfig();

            priceConfig.RoundDecimals = data.GetValueInt("UNITPRICE_SCALE", 0).Value;
            priceConfig.RoundType = data.GetValueInt("PRICE_ROUNDTYPE", 0).Value;
            priceConfig.RoundPlace = data.GetValueInt("PRICE_ROUNDPLACE", 0).Value;

            return priceConfig;
        }

        /// <summary>
        /// Does not call Connect or Disconnect itself. SendCommand connects on demand, so when
        /// called outside a session the port stays open until a later Disconnect.
        /// </summary>
        public void LowSetPriceConfig(int roundDecimals, int roundType, int roundPlace)
        {
            var list = new StringParameterList();

            list.Add("UNITPRICE_SCALE", roundDecimals.ToString(), false);
            list.Add("PRICE_ROUNDTYPE", roundType.ToString(), false);
            list.Add("PRICE_ROUNDPLACE", roundPlace.ToString(), false);

            LowSetRecord(Table.PRICECONFIG, 1, list);
        }

        /// <summary>
        /// The referenced receipt id is appended only when present. The device therefore gets
        /// either two or three parameters.
        /// </summary>
        void LowBeginReceipt(char ecrMode, char receiptType, string originalRefID = "")
        {
            if (string.IsNullOrEmpty(originalRefID))
                SendCommand("BEGINRECEIPT", ecrMode, receiptType);
            else    
                SendCommand("BEGINRECEIPT", ecrMode, receiptType, originalRefID);
            ReceiveBool();
        }

        /// <summary>
        /// Does nothing unless both a nonzero number and a date are given. The date is sent as
        /// ddMMyy and the time as HHmm in two separate fields.
        /// </summary>
        void LowSetParagon(int paragonNumber, DateTime? paragonDateTime)
        {
            if (paragonNumber == 0 || !paragonDateTime.HasValue)
                return;
            SendCommand("SETPARAGON", paragonNumber, paragonDateTime?.ToString("ddMMyy"), paragonDateTime?.ToString("HHmm"));
            ReceiveBool();
        }
        void LowSetEmail(string email)
        {
            if (string.IsNullOrEmpty(email) || email.Length > 90 || !new Regex(@"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$").IsMatch(email))
                return;

            SendCommand("SETCSTMEMAIL", email);
            ReceiveBool();
        }

        void LowSetCustomer(CustomerIDType customerIdType, string customerId)
        {

            // The pattern is anchored only at the start, so any id that begins with a letter or
            // digit is sent in full. An id starting with another character is skipped without an
            // error.
            if (!new Regex(@"^[0-9a-zA-Z]{1,50}").IsMatch(customerId))
                return;


            // Maps the id type to the protocol letter: ICO gives C, DIC gives D, ICDPH gives P,
            // and Others or any other value gives I.
            var tmp = 'I';
            switch (customerIdType)
            {
                case CustomerIDType.ICO:
                    tmp = 'C';
                    break;
                case CustomerIDType.DIC:
                    tmp = 'D';
                    break;
                case CustomerIDType.ICDPH:
                    tmp = 'P';
                    break;
                case CustomerIDType.Others:
                default:
                    break;
            }

            SendCommand("SETCUSTOMER", tmp, customerId);
            ReceiveBool();
        }

        /// <summary>
        /// Sends MEDIUMIN with the amount, the cashier (empty when not given) and the text. The
        /// amount is sent with a dot as the decimal separator.
        /// </summary>
        void LowMediumIn(decimal val, string text, string pokladnik = "")
        {
            if (string.IsNullOrEmpty(pokladnik))
                pokladnik = "";
            SendCommand("MEDIUMIN", val, pokladnik, text);
            ReceiveBool();
        }
        /// <summary>
        /// Credit card is sent as tender 'E' and every other medium, including null, as 'C'. The
        /// second field is always 'N'.
        /// </summary>
        void LowMediumOut(decimal val, string text, string pokladnik = "", MediumOfPayment? mop = MediumOfPayment.Cash)
        {
            if (string.IsNullOrEmpty(pokladnik))
                pokladnik = "";
            var tmp2 = 'C';
            switch (mop)
            {
                case MediumOfPayment.CreditCard:
                    tmp2 = 'E';
                    break;
                default:
                    break;
            }
            SendCommand("MEDIUMOUT", tmp2, 'N', val, pokladnik, text);
            ReceiveBool();
        }

        /// <summary>
        /// The line has three layouts. Protocol versions below 1.1 send name, price, group,
        /// quantity, two empty fields and the unit. From 1.1 on, the item type letter goes before
        /// the quantity. eKasa devices also put the special regulation directly after the VAT group
        /// id.
        /// </summary>
        void LowSaleItem(string name, decimal unitPrice, int vatId, SaleItemType itemType, decimal quantity, string unitName, string specialRegulation)
        {
            // Reading DeviceInfoData here can trigger GETDEVINFO inside the running receipt the
            // first time it is used.
            if (this.DeviceInfoData.ProtocolVersionObj < DeviceInfo.Version1_01)
                SendCommand("SALEITEM", name, unitPrice, vatId, quantity, "", "", unitName);
            else
            {
                if (this.eKasa)
                    SendCommand("SALEITEM", name, unitPrice, vatId, specialRegulation, (char)itemType, quantity, "", "", unitName);
                else
                    SendCommand("SALEITEM", name, unitPrice, vatId, (char)itemType, quantity, "", "", unitName);
            }

            ReceiveBool();
        }

        /// <summary>
        /// Sells a PLU stored on the device by its record id, with an explicit price and quantity
        /// and two empty trailing fields.
        /// </summary>
        void LowSaleDbItem(int itemId, decimal unitPrice, decimal quantity)
        {
            SendCommand("SALEDBITEM", itemId, unitPrice, quantity, "", "");
            ReceiveBool();
        }

        /// <summary>
        /// Uses the same layouts as the newer LowSaleItem forms, without a protocol version check.
        /// The quantity is expected to be positive; SendBill flips the sign before calling.
        /// </summary>
        void LowReturnItem(string name, decimal unitPrice, int vatId, SaleItemType itemType, decimal quantity, string unitName, string specialRegulation)
        {
            if (this.eKasa)
                SendCommand("RETURNITEM", name, unitPrice, vatId, specialRegulation, (char)itemType, quantity, "", "", unitName);
            else
                SendCommand("RETURNITEM", name, unitPrice, vatId, (char)itemType, quantity, "", "", unitName);
            ReceiveBool();
        }

        void LowReturnDbItem(int itemId, decimal unitPrice, decimal quantity)
        {
            SendCommand("RETURNDBITEM", itemId, unitPrice, quantity, "", "");
            ReceiveBool();
        }

        /// <summary>
        /// A null amount becomes an empty field, because SendCommand writes null arguments as "".
        /// SendBill uses that form when the total is zero or negative. Tender and currency go out
        /// as their enum letters.
        /// </summary>
        void LowSendPayment(decimal? amount, TenderType tenderType, CurrencyType currType, string cardNumber)
        {
            SendCommand("PAYMENT", amount, (char)tenderType, (char)currType, cardNumber);
            ReceiveBool();
        }

        void LowSendSubtotal()
        {
            SendCommand("SUBTOTAL");
            ReceiveBool();
        }

        /// <summary>
        /// Without a position, VOIDITEM is sent with no parameter. With a position, the item number
        /// is appended.
        /// </summary>
        void LowSendVoidItem(int? positionItem)
        {
            if (positionItem == null)
                SendCommand("VOIDITEM");
            else
                SendCommand("VOIDITEM", positionItem.Value);
            ReceiveBool();
        }

        void LowSendVoidReceipt()
        {
            SendCommand("VOIDRECEIPT");
            ReceiveBool();
        }

        /// <summary>
        /// Type and style go out as letters. For example, a 1.50 value discount becomes
        /// "PRICEADJUST\tREQ\tD\tV\t1.50".
        /// </summary>
        void LowSendPriceAdjust(AdjustType type, AdjustStyle style, decimal amount)
        {
            SendCommand("PRICEADJUST", (char)type, (char)style, amount);
            ReceiveBool();
        }

        /// <summary>
        /// SendBill passes the item name as the invoice number and the rounded line amount.
        /// </summary>
        void LowRegisterInvoice(string invoiceNum, decimal invoicePrice)
        {
            SendCommand("REGISTERINVOICE", invoiceNum, invoicePrice);
            ReceiveBool();
        }

        /// <summary>
        /// The amount is expected to be positive; SendBill negates the negative line total before
        /// calling.
        /// </summary>
        void LowReturnInvoice(string invoiceNum, decimal invoicePrice)
        {
            SendCommand("RETURNINVOICE", invoiceNum, invoicePrice);
            ReceiveBool();
        }

        void LowSetReferenceNumber(string refNumber)
        {
            SendCommand("SETREFNUM", refNumber);
            ReceiveBool();
        }

        void LowOpenDrawer()
        {
            SendCommand("OPENDRAWER");
            ReceiveBool();
        }

        /// <summary>
        /// Returns the number of the last document in one of three ways. Protocols below 1.1.1 read
        /// REPORT_VALUE from a day financial report record: 31 on the 150 Flexi, 19 otherwise.
        /// eKasa devices parse a status letter from GETFISCALINFO. Other devices take the receipt
        /// and day numbers from GETFISCALINFO. Day is always the PC's current time, not the
        /// device's.
        /// </summary>
        DocInfo LowGetLastBill()
        {
            int tmp;
            if (this.DeviceInfoData.ProtocolVersionObj < DeviceInfo.Version1_01_01)
            {
                tmp = LowGetRecord(Table.FINREPORT_DAY, this.is150Flexi ? 31 : 19).GetValueInt("REPORT_VALUE", 0).Value;
                return new DocInfo { No = tmp, Day = DateTime.Now };
            }

            if (this.eKasa)
            {
                try
                {
                    SendCommand("GETFISCALINFO");
                    var pars = ReceiveAllPars();
                    // Status is the first character of field 0, and field 1 is the document
                    // number. For 'S' field 2 is the OKP, and for 'R' field 2 is the UID.
                    var result = new DocInfo { Day = DateTime.Now, Status = pars[0].FirstOrDefault() };
                    result.No = ToolsLocal.ToInt(pars[1], 0).Value;
                    switch (result.Status)
                    {
                        case 'J':
                            try
                            {
                                // For 'J', the error code and text come from fields 4 and 5. A
                                // shorter reply leaves them unset without an error.
                                result.ErrorCode = ToolsLocal.ToInt(pars[4], 0).Value;
                                result.ErrorMessage = pars[5];
                            }
                            catch
                            {

                            }
                            break;
                        case 'S':
                            result.OKP = pars[2];
                            break;
                        case 'R':
                            result.UID = pars[2];
                            break;
                        case 'V':
                            // For the remaining states, field 0 holds the status letter. It is
                            // passed to ToInt with 996, 997, 998 or 999 as the default, which
                            // gives each state its own error code.
                            result.ErrorCode = ToolsLocal.ToInt(pars[0], 996).Value;
                            result.ErrorMessage = "Anulovaná, z dôvodu vnútornej chyby(„Voided“)";
                            break;
                        case 'U':
                            result.ErrorCode = ToolsLocal.ToInt(pars[0], 997).Value;
                            result.ErrorMessage = "Anulovaná používateľom(„User voided“)";
                            break;
                        case 'P':
                            result.ErrorCode = ToolsLocal.ToInt(pars[0], 998).Value;
                            result.ErrorMessage = "Otvorená(„oPened“)";
                            break;
                        default:
                            result.ErrorCode = ToolsLocal.ToInt(pars[0], 999).Value;
                            result.ErrorMessage = "Neznámy stav, napr.po resete pokladnice(„uNknown“)";
                            break;
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    // A failure is reported without throwing, and an empty DocInfo is returned.
                    // The caller's operation therefore still completes with that empty info.
                    GlobalGalviren.HandleException(ex, false, Galviren.Properties.Resources.NewDocumentNumberUnknown);
                    return new DocInfo();
                }
            }
            try
            {
                SendCommand("GETFISCALINFO");
                var pars = ReceiveAllPars();
                // On non-eKasa devices field 2 is the receipt number and field 1 the day number.
                var no = ToolsLocal.ToInt(pars[2], 0).Value;
                var dayNo = ToolsLocal.ToInt(pars[1], 0).Value;
                return new DocInfo { No = no, DayNo = dayNo, Day = DateTime.Now };
            }
            catch (Exception ex)
            {
                GlobalGalviren.HandleException(ex, false, Galviren.Properties.Resources.NewDocumentNumberUnknown);
                return new DocInfo();
            }
        }

        /// <summary>
        /// Returns 0 on protocols below 1.1.1 without contacting the device. Otherwise it returns
        /// the first GETFISCALINFO field parsed as an int with 0 as default.
        /// </summary>
        Int32 LowGetLastReportNo()
        {
            if (this.DeviceInfoData.ProtocolVersionObj < DeviceInfo.Version1_01_01)
                return 0;

            SendCommand("GETFISCALINFO");
            return ReceivePar1().ToInt(0).Value;
        }

        /// <summary>
        /// Reprints the last document. Protocols below 1.1.1 are rejected before anything is sent.
        /// The reply fields are read only so an error code raises an exception.
        /// </summary>
        void LowDuplicate()
        {
            if (this.DeviceInfoData.ProtocolVersionObj < DeviceInfo.Version1_01_01)
                throw new MessageException(Galviren.Properties.Resources.NotSupportedCommand);
            SendCommand("DUPLICATE");
            var pars = ReceiveAllPars();
        }
        #endregion

        #region private methods

        /// <summary>
        /// Does nothing when a session is already open. This is why nested calls such as
        /// TestPrinter to TestDevice send only one CONNECT.
        /// </summary>
        void Connect()
        {
            if (Connected)
                return;
            LowConnect();
        }

        /// <summary>
        /// Closes the port in every case: when not connected, after DISCONNECT, and when DISCONNECT
        /// fails.
        /// </summary>
        void Disconnect()
        {
            try
            {
                if (!Connected)
                    return;
                LowDisconnect();
            }
            finally
            {
                PortOpen = false;
            }
        }

        /// <summary>
        /// Picks a tax group. A type other than VAT returns the first group of that type regardless
        /// of the rate, or throws naming the type and rate. With VAT or no type, a rate of 0
        /// returns the first TAXFREE group. A nonzero rate returns the first VAT group with an
        /// equal rate, skipping INCOICE groups. If nothing matches, a rate of 0 falls back to a VAT
        /// group whose rate is 0. For example, with groups 1:VAT 20, 2:VAT 10, 3:VAT 5 and
        /// 4:TAXFREE, a rate of 10 gives group 2 and a rate of 0 gives group 4.
        /// </summary>
        VatEntry LowGetVat(decimal vat, VatEntryType? vatType)
        {
            if (vatType != null && vatType != VatEntryType.VAT)
            {
                foreach (var vatEntry in LowGetVatTable(false))
                {
                    if (vatEntry != null && (vatEntry.VatType == vatType))
                        return vatEntry;
                }
                throw new MessageException($"Chýba typ daňovej hladiny {vatType}, hodnota {vat}");
            }

            foreach (var vatEntry in LowGetVatTable(false))
            {
                // This test runs before the null-rate check, so a TAXFREE group is found for rate
                // 0 even when its rate field is missing.
                if (vatEntry != null && vat == 0m && vatEntry.VatType == VatEntryType.TAXFREE)
                    return vatEntry;
                if (vatEntry != null && vatEntry.VatVal.HasValue)
                {
                    if (vatEntry.VatType == VatEntryType.INCOICE)
                        continue;
                    // In this loop a rate of 0 only ever matches TAXFREE. Zero-rated VAT groups
                    // are found by the fallback loop below.
                    if (vat == 0m && vatEntry.VatType != VatEntryType.TAXFREE)
                        continue;
                    if (vat == vatEntry.VatVal.Value && vatEntry.VatType == VatEntryType.VAT)
                        return vatEntry;
                }
            }

            if (vat == 0m)
            {
                foreach (var vatEntry in LowGetVatTable(false))
                {
                    if (vatEntry != null && vatEntry.VatVal.HasValue)
                    {
                        if (vatEntry == null || vatEntry.VatType == VatEntryType.INCOICE)
                            continue;
                        if (vatEntry.VatVal.Value == vat && vatEntry.VatType == VatEntryType.VAT)
                            return vatEntry;
                    }
                }
            }

            throw new MessageException(string.Format(Galviren.Properties.Resources.DPHIsMissing, vat));
        }

        /// <summary>
        /// Sends the PLU Z report over a record range, with "1" to print and "0" to skip printing.
        /// </summary>
        void LowMakePLUReport(bool print, int fromRecId, int toRecId)
        {
            LowMakeReport(ReportType.PLU_Z, print ? "1" : "0", fromRecId.ToString(), toRecId.ToString());
        }
        #endregion
        #region comm

        bool SendCommand(string cmd, params object[] args)
        {
            return SendCommand(true, cmd, args);
        }

        /// <summary>
        /// Builds the request line: the command, the marker "REQ", then each argument, all joined
        /// by tabs and ended with "\n". Null becomes an empty field, bool becomes 1 or 0, and a
        /// decimal comma becomes a dot. Other types, including char letters, use ToString. For
        /// example, SendCommand("SALEDBITEM", 5, 1.5m, 2m, "", "") gives
        /// "SALEDBITEM\tREQ\t5\t1.5\t2\t\t\n".
        /// </summary>
        bool SendCommand(bool controlConnect, string cmd, params object[] args)
        {
            if (args == null)
                args = new object[0];

            cmd = $"{cmd}\t{"REQ"}";
            foreach (var arg in args)
            {
                string tmp = (arg == null) ? "" : arg.ToString();
                if ((arg != null) && arg.GetType() == typeof(bool))
                    tmp = ((bool)arg) ? "1" : "0";
                else if ((arg != null) && arg.GetType() == typeof(decimal))
                    tmp = tmp.Replace(",", ".");
                else if ((arg != null) && (arg.GetType() == typeof(decimal?)))
                    tmp = tmp.Replace(",", ".");
                // A tab inside a value would split it into two fields, so it is replaced with a
                // space.
                tmp = tmp.Replace("\t", " ");
                cmd = $"{cmd}\t{tmp}";
            }
            // Any embedded newline would end the line early and desynchronise the replies, so the
            // whole line is flattened before the terminator is added.
            cmd = cmd.Replace("\n", " ");
            cmd = $"{cmd}\n";
            // The text is encoded in Windows code page 1250 before it is written.
            return ComSendSequence(ConvertToInt(cmd), controlConnect);
        }

        bool ComSendSequence(byte[] send)
        {
            return ComSendSequence(send, true);
        }

        /// <summary>
        /// Connects first when asked to; LowConnect itself comes back here with false. The port is
        /// opened if it is closed, and false is returned if it still is not open. Only the write
        /// happens here; each caller reads its reply separately with a Receive method.
        /// </summary>
        bool ComSendSequence(byte[] send, bool controlConnect)
        {
            if (controlConnect && !Connected)
                Connect();

            if (!PortOpen)
            {
                PortOpen = true;
                if (!PortOpen)
                    return false;
            }

            serialPort.Write(send, 0, send.Length);
            return true;
        }

        /// <summary>
        /// Splits the text into non-empty lines, cuts each line into pieces of charsInLine
        /// characters, trims trailing spaces, and writes each piece followed by CR LF. The bytes go
        /// straight to the port without connecting or opening it.
        /// </summary>
        void ComSendText(string text, int charsInLine)
        {
            if (string.IsNullOrEmpty(text))
                return;
            var ss = text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var itm in ss)
            {
                for (int i = 0; i < itm.Length; i = i + charsInLine)
                {
                    var ttt = itm.PadRight(i * charsInLine + charsInLine, ' ').Substring(i, charsInLine);
                    ttt = ttt.TrimEnd(new char[] { ' ' });
                    ComSendString(ttt);
                    ComSendNewLine();

                }
            }
        }

        void ComSendLine(string line)
        {
            ComSendString(line);
            ComSendNewLine();
        }

        void ComSendString(string val)
        {
            var send = ConvertToInt(val);
            serialPort.Write(send, 0, send.Length);
        }

        void ComSendNewLine()
        {
            // Free text lines end in CR LF, unlike commands, which end in a bare "\n".
            var send = new byte[] { 13, 10 };
            serialPort.Write(send, 0, send.Length);
        }

        /// <summary>
        /// Returns the code page 1250 bytes of the text for writing to the port.
        /// </summary>
        byte[] ConvertToInt(string val)
        {

            return Encoding.GetEncoding(1250).GetBytes(val);
        }

        /// <summary>
        /// Returns true or throws. An error result in the reply surfaces as an FPException from
        /// ThrowEx.
        /// </summary>
        bool ReceiveBool()
        {
            ReceiveParams();

            return true;
        }

        string ReceivePar2()
        {
            return ReceivePar(2);
        }

        string ReceivePar1()
        {
            return ReceivePar(1);
        }

        /// <summary>
        /// Requests parNo fields and returns the last of them. For example, ReceivePar1 returns the
        /// first data field, which is reply index 3.
        /// </summary>
        string ReceivePar(int parNo)
        {
            return ReceivePars(parNo)[parNo - 1];
        }

        /// <summary>
        /// Returns every field after the three header fields. A reply with exactly three fields
        /// gives an empty list.
        /// </summary>
        List<string> ReceiveAllPars()
        {
            var x = false;
            var pars = ReceiveParams(true, ref x);

            var count = pars.Count();
            var resultList = new List<string>();
            for (int i = 3; i < count; i++)
            {
                resultList.Add(pars[i]);
            }
            return resultList;
        }

        /// <summary>
        /// Needs at least count + 3 fields, otherwise it throws with the full reply. For example,
        /// GETDEVINFO with count 6 needs nine fields. Fields beyond that are ignored.
        /// </summary>
        string[] ReceivePars(int count)
        {
            var x = false;
            var pars = ReceiveParams(true, ref x);

            if (pars.Length < count + 3)
                throw new MessageException(string.Format(Galviren.Properties.Resources.EuroCashError02, (count + 3), string.Join(",", pars)));

            var result = new string[count];

            for (int i = 3; i < count + 3; i++)
            {
                result[i - 3] = pars[i];
            }

            return result;
        }

        string[] ReceiveParams()
        {
            var isEx = false;
            return ReceiveParams(true, ref isEx);
        }

        /// <summary>
        /// Reads one reply line and checks it. A null reply or fewer than three fields throws a
        /// message exception. A result code of exactly "0" returns the fields. Any other code
        /// either returns the fields with isException set, when throwEx is false, or goes to
        /// ThrowEx.
        /// </summary>
        string[] ReceiveParams(bool throwEx, ref bool isException)
        {
            isException = false;

            var pars = ComReceiveParams();

            if (pars == null)
                throw new MessageException(Galviren.Properties.Resources.EuroCashError03);

            if (pars.Length < 3)
                throw new MessageException(string.Format(Galviren.Properties.Resources.EuroCashError04, string.Join(",", pars)));

            // Only the exact string "0" counts as success.
            if (pars[2] == "0")
                return pars;

            if (throwEx == false)
            {
                isException = true;
                return pars;
            }

            isException = true;
            var command = pars[0];
            var code = pars[2];
            ThrowEx(code, pars, command);
            // ThrowEx ends in a throw on every path, so this return is never reached.
            return null;
        }

        /// <summary>
        /// Turns a result code into an FPException. Known codes get a resource text or an inline
        /// Slovak text, and unknown codes get a generic resource text. A null or empty code becomes
        /// "-1" and the code is trimmed before lookup. The message appends the code and every reply
        /// field, and FPErrorCode carries the code so callers such as LowConnect can react to
        /// specific values.
        /// </summary>
        void ThrowEx(string code, string[] items, string command)
        {
            string descr = "";
            if (string.IsNullOrEmpty(code))
                code = "-1";
            code = code.Trim();
            switch (code)
            {
                case "327682":
                    descr = Galviren.Properties.Resources.EuroCashError101;
                    break;
                case "393227":
                    descr = Galviren.Properties.Resources.EuroCashError102;
                    break;
                case "1048845":
                    descr = "CHDÚ je zaplnené na viac ako 80%";
                    break;
                case "1048846":
                    descr = "CHDÚ je zaplnené na viac ako 95% (potrebné zvážiť výmenu CHDÚ)";
                    break;
                case "-2147352571":
                    descr = Galviren.Properties.Resources.EuroCashError103;
                    break;
                case "-2147221498":
                    descr = Galviren.Properties.Resources.EuroCashError104;
                    break;
                case "-2147221495":
                    descr = Galviren.Properties.Resources.EuroCashError105;
                    break;
                case "-2147221493":
                    descr = Galviren.Properties.Resources.EuroCashError106;
                    break;
                case "-2147221490":
                    descr = Galviren.Properties.Resources.EuroCashError107;
                    break;
                case "-2147221489":
                    descr = Galviren.Properties.Resources.EuroCashError108;
                    break;
                case "-2147221488":
                    descr = Galviren.Properties.Resources.EuroCashError109;
                    break;
                case "-2147221487":
                    descr = Galviren.Properties.Resources.EuroCashError110;
                    break;
                case "-2147221486":
                    descr = Galviren.Properties.Resources.EuroCashError111;
                    break;
                case "-2147221485":
                    descr = Galviren.Properties.Resources.EuroCashError112;
                    break;
                case "-2147221484":
                    descr = Galviren.Properties.Resources.EuroCashError113;
                    break;
                case "-2147221483":
                    descr = Galviren.Properties.Resources.EuroCashError114;
                    break;
                case "-2147221482":
                    descr = Galviren.Properties.Resources.EuroCashError115;
                    break;
                case "-2147221481":
                    descr = Galviren.Properties.Resources.EuroCashError116;
                    break;
                case "-2147221480":
                    descr = Galviren.Properties.Resources.EuroCashError117;
                    break;
                case "-2147221479":
                    descr = Galviren.Properties.Resources.EuroCashError118;
                    break;
                case "-2147221476":
                    descr = Galviren.Properties.Resources.EuroCashError119;
                    break;
                case "-2147221474":
                    descr = Galviren.Properties.Resources.EuroCashError120;
                    break;
                case "-2147221473":
                    descr = Galviren.Properties.Resources.EuroCashError121;
                    break;
                case "-2147221472":
                    descr = Galviren.Properties.Resources.EuroCashError122;
                    break;
                case "-2147221471":
                    descr = Galviren.Properties.Resources.EuroCashError123;
                    break;
                case "-2147221470":
                    descr = Galviren.Properties.Resources.EuroCashError124;
                    break;
                case "-2147221469":
                    descr = Galviren.Properties.Resources.EuroCashError125;
                    break;
                case "-2147221467":
                    descr = Galviren.Properties.Resources.EuroCashError126;
                    break;
                case "-2147221466":
                    descr = Galviren.Properties.Resources.EuroCashError127;
                    break;
                case "-2147221465":
                    descr = Galviren.Properties.Resources.EuroCashError128;
                    break;
                case "-2147221464":
                    descr = Galviren.Properties.Resources.EuroCashError129;
                    break;
                case "-2147221463":
                    descr = Galviren.Properties.Resources.EuroCashError130;
                    break;
                case "-2147221456":
                    descr = Galviren.Properties.Resources.EuroCashError131;
                    break;
                case "-2147221446":
                    descr = Galviren.Properties.Resources.EuroCashError132;
                    break;
                case "-2147221445":
                    descr = Galviren.Properties.Resources.EuroCashError133;
                    break;
                case "-2147221444":
                    descr = Galviren.Properties.Resources.EuroCashError134;
                    break;
                case "-2147221441":
                    descr = Galviren.Properties.Resources.EuroCashError135;
                    break;
                case "-2147221440":
                    descr = Galviren.Properties.Resources.EuroCashError136;
                    break;
                case "-2147221439":
                    descr = Galviren.Properties.Resources.EuroCashError137;
                    break;
                case "-2147221438":
                    descr = Galviren.Properties.Resources.EuroCashError138;
                    break;
                case "-2147221437":
                    descr = Galviren.Properties.Resources.EuroCashError139;
                    break;
                case "-2147221436":
                    descr = Galviren.Properties.Resources.EuroCashError140;
                    break;
                case "-2147221434":
                    descr = Galviren.Properties.Resources.EuroCashError141;
                    break;
                case "-2147221423":
                    descr = Galviren.Properties.Resources.EuroCashError142;
                    break;
                case "-2147221422":
                    descr = Galviren.Properties.Resources.EuroCashError143;
                    break;
                case "-2147221421":
                    descr = Galviren.Properties.Resources.EuroCashError144;
                    break;
                case "-2147155958":
                    descr = Galviren.Properties.Resources.EuroCashError145;
                    break;
                case "-2147155957":
                    descr = Galviren.Properties.Resources.EuroCashError146;
                    break;
                case "-2147155956":
                    descr = Galviren.Properties.Resources.EuroCashError147;
                    break;
                case "-2147155954":
                    descr = Galviren.Properties.Resources.EuroCashError148;
                    break;
                case "-2147155953":
                    descr = Galviren.Properties.Resources.EuroCashError149;
                    break;
                case "-2147155952":
                    descr = Galviren.Properties.Resources.EuroCashError150;
                    break;
                case "-2147155951":
                    descr = Galviren.Properties.Resources.EuroCashError151;
                    break;
                case "-2147155946":
                    descr = Galviren.Properties.Resources.EuroCashError152;
                    break;
                case "-2147090425":
                    descr = Galviren.Properties.Resources.EuroCashError153;
                    break;
                case "-2147090423":
                    descr = Galviren.Properties.Resources.EuroCashError154;
                    break;
                case "-2147090422":
                    descr = Galviren.Properties.Resources.EuroCashError155;
                    break;
                case "-2147090420":
                    descr = Galviren.Properties.Resources.EuroCashError156;
                    break;
                case "-2147090416":
                    descr = Galviren.Properties.Resources.EuroCashError157;
                    break;
                case "-2147090415":
                    descr = Galviren.Properties.Resources.EuroCashError158;
                    break;
                case "-2147090414":
                    descr = Galviren.Properties.Resources.EuroCashError159;
                    break;
                case "-2147090413":
                    descr = Galviren.Properties.Resources.EuroCashError160;
                    break;
                case "-2147090412":
                    descr = Galviren.Properties.Resources.EuroCashError161;
                    break;
                case "-2147090408":
                    descr = Galviren.Properties.Resources.EuroCashError162;
                    break;
                case "-2147090407":
                    descr = Galviren.Properties.Resources.EuroCashError163;
                    break;
                case "-2147090406":
                    descr = Galviren.Properties.Resources.EuroCashError164;
                    break;
                case "-2147090405":
                    descr = Galviren.Properties.Resources.EuroCashError165;
                    break;
                case "-2147024891":
                    descr = "nesprávne alebo chýbajúce parametre komunikačného príkazu";
                    break;
                case "-2147024889":
                    descr = Galviren.Properties.Resources.EuroCashError166;
                    break;
                case "-2147024887":
                    descr = Galviren.Properties.Resources.EuroCashError167;
                    break;
                case "-2147024886":
                    descr = Galviren.Properties.Resources.EuroCashError168;
                    break;
                case "-2130640695":
                    descr = Galviren.Properties.Resources.EuroCashError169;
                    break;
                case "-2130640694":
                    descr = Galviren.Properties.Resources.EuroCashError170;
                    break;
                case "-2130640693":
                    descr = Galviren.Properties.Resources.EuroCashError171;
                    break;
                case "-2130640679":
                    descr = Galviren.Properties.Resources.EuroCashError172;
                    break;
                case "-2130640677":
                    descr = Galviren.Properties.Resources.EuroCashError173;
                    break;
                case "-2130640670":
                    descr = Galviren.Properties.Resources.EuroCashError174;
                    break;
                case "-2130640669":
                    descr = Galviren.Properties.Resources.EuroCashError175;
                    break;
                case "-2130640668":
                    descr = Galviren.Properties.Resources.EuroCashError176;
                    break;
                case "-2130640667":
                    descr = Galviren.Properties.Resources.EuroCashError177;
                    break;
                case "-2130640660":
                    descr = Galviren.Properties.Resources.EuroCashError178;
                    break;
                case "-2130640659":
                    descr = Galviren.Properties.Resources.EuroCashError179;
                    break;
                case "-2130640656":
                    descr = Galviren.Properties.Resources.EuroCashError180;
                    break;
                case "-2130640654":
                    descr = Galviren.Properties.Resources.EuroCashError181;
                    break;
                case "-4277534709":
                    descr = Galviren.Properties.Resources.EuroCashError182;
                    break;
                case "-4277534708":
                    descr = Galviren.Properties.Resources.EuroCashError183;
                    break;
                case "393492":
                    descr = Galviren.Properties.Resources.EuroCashError184;
                    break;
                case "17432602":
                    descr = Galviren.Properties.Resources.EuroCashError185;
                    break;
                case "18022421":
                    descr = Galviren.Properties.Resources.EuroCashError187;
                    break;
                case "18022422":
                    descr = Galviren.Properties.Resources.EuroCashError188;
                    break;
                case "17432603":
                    descr = Galviren.Properties.Resources.EuroCashError186;
                    break;
                case "-2147155950":
                    descr = Galviren.Properties.Resources.EuroCashError189;
                    break;
                case "-2147090394":
                    descr = Galviren.Properties.Resources.EuroCashError190;
                    break;
                case "-2147090388":
                    descr = Galviren.Properties.Resources.EuroCashError191;
                    break;
                case "-2129526759":
                    descr = Galviren.Properties.Resources.EuroCashError192;
                    break;
                case "-2129461235":
                    descr = Galviren.Properties.Resources.EuroCashError193;
                    break;
                case "-2129461234":
                    descr = Galviren.Properties.Resources.EuroCashError194;
                    break;
                case "-2129461226":
                    descr = Galviren.Properties.Resources.EuroCashError195;
                    break;
                case "-2147221477":
                    descr = "výber nepovolený";
                    break;
                case "-2147221392":
                    descr = "poloha nebola zvolená";
                    break;
                case "-2147221391":
                    descr = "prirážka nie je podporovaná";
                    break;
                case "-2146434815":
                    descr = "certifikát v CHDÚ nie je naprogramovaný\nZažiadajte si o nový certifikát na portáli Finančnej správy.";
                    break;
                case "-2146434814":
                    descr = "certifikát v CHDÚ už nie je platný\nZažiadajte si o nový certifikát na portáli Finančnej správy.";
                    break;
                case "-2146434812":
                    descr = "sériové číslo nie je naprogramované";
                    break;
                case "-2146434811":
                    descr = "pokladnica nie je uvedená do prevádzky";
                    break;
                case "-2146434809":
                    descr = "DIČ nie je naprogramované";
                    break;
                case "-2146434808":
                    descr = "kód pokladnice nie je naprogramovaný";
                    break;
                case "-2146434807":
                    descr = "názov spoločnosti nie je naprogramovaný";
                    break;
                case "-2146434806":
                    descr = "adresa spoločnosti nie je naprogramovaná";
                    break;
                case "-2146434801":
                    descr = "CHDÚ je plné (nutná výmena CHDÚ)";
                    break;
                case "-2146434800":
                    descr = "funkcionalita CHDÚ je blokovaná";
                    break;
                case "-2146434798":
                    descr = "zlyhalo nahratie eKasa certifikátu";
                    break;
                case "-2146434783":
                    descr = "terminál nie je aktívny, pre použitie terminálu je ho potrebné aktivovať na portáli mojakasa.sk";
                    break;
                case "-2130640689":
                    descr = "príkaz nemožný v danom stave";
                    break;
                case "-2129395448":
                    descr = "nie je prístup do internetu";
                    break;
                case "-2129394687":
                    descr = "operáciu nie je možné vykonať, je vyžadovaný aktívny účet na mojakasa.sk";
                    break;
                case "-2129394686":
                    descr = "nie je prístup do Wi-Fi siete";
                    break;
                default:
                    descr = Galviren.Properties.Resources.EuroCashError300;
                    break;
            }
            descr = descr.Trim();
            // The resulting message has the form "<text> (No: <code>, params:
            // <cmd>,<field1>,...)".
            descr = $"{descr} (No: {code}, params: {String.Join(",", items)})";
            throw new FPException(descr)
            {
                FPErrorCode = code
            };
        }

        /// <summary>
        /// Blocks until the port delivers a full "\n"-terminated line or its read timeout ends,
        /// then splits the line on tabs.
        /// </summary>
        string[] ComReceiveParams()
        {
            return serialPort.ReadLine().Split(new char[] { '\t' });
        }

        /// <summary>
        /// Opens the port only long enough to drop unread input, so the first reply read later is
        /// not a leftover line.
        /// </summary>
        void ComClearButffer()
        {
            serialPort.OpenPort();
            serialPort.DiscardInBuffer();
            serialPort.ClosePort();
        }
        #endregion
        #region helpers

        /// <summary>
        /// Returns the text unchanged.
        /// </summary>
        string ConvertToFMChar(string text)
        {
            return text;
        }

        public decimal Round(decimal number, int decimals)
        {
            return RoundNumber(number, decimals);
        }

        /// <summary>
        /// Rounds midpoints away from zero. For example, 2.345 to 2 places gives 2.35 and -2.345
        /// gives -2.35, where banker's rounding would give 2.34.
        /// </summary>
        public static decimal RoundNumber(decimal number, int decimals)
        {
            return Math.Round(number, decimals, MidpointRounding.AwayFromZero);
        }
        #endregion

        #region port
        /// <summary>
        /// Both getter and setter throw a message exception when no port object exists. Setting
        /// true opens the port and false closes it; ComSendSequence re-reads the getter afterwards
        /// to detect a failed open.
        /// </summary>
        public bool PortOpen
        {
            get
            {
                if (serialPort == null)
                    throw new MessageException("Nie je inicializovaný ovladač pre sériový port.");

                return serialPort.IsOpen;
            }
            set
            {

                if (serialPort == null)
                    throw new MessageException("Nie je inicializovaný ovladač pre sériový port.");

                if (value)
                    serialPort.OpenPort();
                else
                    serialPort.ClosePort();


            }
        }

        /// <summary>
        /// Only closes the port, with the same false argument as the constructor. No DISCONNECT is
        /// sent.
        /// </summary>
        public void Dispose()
        {
            SerialPort?.ClosePort(false);
        }
        #endregion

        /// <summary>
        /// Carries the device result code next to the message. ThrowEx sets only FPErrorCode.
        /// </summary>
        [Serializable]
        [ComVisible(false)]
        public class FPException : Exception
        {
            string fpErrorCode;

            public FPException() : base()
            {

            }

            public FPException(string message) : base(message)
            {

            }

            public FPException(string message, Exception inner) : base(message, inner)
            {

            }

            protected FPException(
              System.Runtime.Serialization.SerializationInfo info,
              System.Runtime.Serialization.StreamingContext context)
              : base(info, context)
            { }

            public string FPErrorCode { get => fpErrorCode; set => fpErrorCode = value; }
            public string FPErrorIdent { get => fpErrorIdent; set => fpErrorIdent = value; }

            string fpErrorIdent;
        }

        /// <summary>
        /// Holds the parsed GETDEVINFO reply. The static versions are the thresholds that the
        /// protocol-dependent paths compare against.
        /// </summary>
        [ComVisible(false)]
        public class DeviceInfo
        {
            public static Version Version1_01 = new Version(1, 1, 0, 0);
            public static Version Version1_01_01 = new Version(1, 1, 1, 0);
            public static Version Version1_02_00 = new Version(1, 2, 0, 0);
            public static Version Version1_02_03 = new Version(1, 2, 3, 0);
            public static Version Version2_00_00 = new Version(2, 0, 0, 0);

            public string DeviceTypeStr { get; set; }

            /// <summary>
            /// Maps the reported type string to a cash type. Several strings share one type, for
            /// example four different strings give EuroF150FlexyE. Any unknown string gives
            /// EuroF150Flexy. SendBill uses this mapping to recognise the 50 Smart.
            /// </summary>
            public CashType DeviceType
            {
                get
                {
                    switch (DeviceTypeStr)
                    {
                        case "E50T":
                            return CashType.EuroF50Mini;
                        case "E50TE":
                            return CashType.EuroF50MiniE;
                        case "E50MEDI":
                            return CashType.EuroF50Medi;
                        case "E50SMART":
                            return CashType.EuroF50Smart;
                        case "E150TE":
                            return CashType.EuroF150FlexyE;
                        case "E155TE":
                            return CashType.EuroF150FlexyE;
                        case "E50CASHTE":
                            return CashType.EuroF50CashE;
                        case "E50iTE":
                            return CashType.EuroF50MiniE;
                        case "E50iCASHTE":
                            return CashType.EuroF50CashE;
                        case "E150iTE":
                            return CashType.EuroF150FlexyE;
                        case "E155iTE":
                            return CashType.EuroF150FlexyE;
                        case "E80BTE":
                            return CashType.EuroF80BE;
                        case "E2100iTE":
                            return CashType.EuroF2100TE;
                        default:
                            return CashType.EuroF150Flexy;
                    }
                }
            }

            public string CountryID { get; set; }
            public string FirmwareVersion { get; set; }

            public string ProtocolVersion { get; set; }
            public bool IsFiscal { get; set; }
            public string SerialNumber { get; set; }

            Version pvObj;

            public Version ProtocolVersionObj
            {
                get
                {
                    if (String.IsNullOrEmpty(ProtocolVersion))
                        return new Version(0, 0, 0, 0);

                    var count = ProtocolVersion.Length - ProtocolVersion.Replace(".", "").Length;
                    var tmp = "";
                    for (int i = count; i < 3; i++)
                    {
                        tmp += ".0";
                    }
                    pvObj = new Version(ProtocolVersion + tmp);
                    return pvObj;
                }

            }
        }

        /// <summary>
        /// AdjustStyle, AdjustType, CurrencyType, SaleItemType and TenderType hold protocol letters
        /// as their values. A (char) cast sends the letter itself, for example AdjustStyle.Percent
        /// goes out as "P".
        /// </summary>
        [ComVisible(false)]
        public enum AdjustStyle
        {
            Percent = 'P',
            Value = 'V'
        }

        [ComVisible(false)]
        public enum AdjustType
        {
            Discount = 'D',
            Surcharge = 'S'
        }

        [ComVisible(false)]
        private enum CurrencyType
        {
            National = 'N',
            Foreign = 'F'
        }

        /// <summary>
        /// Only the member name goes to the device, through ToString in LowMakeReport. The numbers
        /// are not sent.
        /// </summary>
        [ComVisible(false)]
        enum ReportType
        {
            None = 0,
            FISCAL_Z = 1, //fiškálna
            CASHIER_Z = 2, //pokladníka
            DPT_Z = 3, //oddelení
            PLU_Z = 4, //položiek
            DRAWER_Z = 5, //zásuvky
        };

        [ComVisible(false)]
        private enum SaleItemType
        {
            Normal = 'N',
            ReturnableContainer = 'C'
        }

        /// <summary>
        /// Table names are sent as text. For example, Table.TAXGROUP goes out as "TAXGROUP", and
        /// None marks an empty header cache.
        /// </summary>
        [ComVisible(false)]
        enum Table
        {
            None = 0,
            PLU = 1, //záznamy položiek
            DPT = 2, //oddelenia
            OPERATOR = 3, //obsluhy
            TAXGROUP = 4, //daňové sadzby
            MEASUREUNIT = 5, //merné jednotky
            SURDISC = 6, //prirážky a zľavy
            CURRENCY = 7, //cudzie meny
            PRICECONFIG = 8, //nastavenie cien
            CASHSETTING = 9, //základné nastavenia funkcií pokladnice
            TAXSETTING = 10, //nastavenia DPH
            DEVICES = 11, //pripojené externé zariadenia
            DATETIME = 12, //aktuálny dátum a čas 
            SYSTEMPARAM = 13, //systémové parametre
            TEXTLOGO = 14, //textové logo
            GRAPHLOGOSET = 15, //nastavenie grafických log
            GRAPHLOGO = 16, //grafické logá
            JOURNALSET = 17, //nastavenia elektronického žurnálu
            TRANSLOGSET = 18, //nastavenia služby Translog
            FINREPORT_DAY = 19, //výpis finančného denného prehľadu
            DRAWERREPORT = 20, //zostatky zo storna položiek
            JOURNAL = 21, //elektronický žurnál
            TRANSLOG = 22, //vzdialený výpis
            FM_HEADER = 23, //čísla č. dokladov fiškálnej pamäte
            FM_UNIQUENUM = 24, //údaje jednoznačného čísla pokladnice
            FM_TAXRATE = 25, //nastavenie DPH
            FM_REPORT = 26, //poradové denné uzávierkové obdobia
            FM_MRS = 27, //prevody denného uzávierkového obdobia
            FM_DIGEST = 28, //údaje o blokovaní fiškálnej pamäte
            FM_DSPDISC = 29, //fiškalizované prirážky a zľavy v rámci položky
            FM_PRNDISC = 30, //fiškalizované prirážky a zľavy na konci dokladu
            FM_FMDISC = 31, //fiškalizované prirážky a zľavy v rámci položky
            FM_SRVCMSG = 32 //servisné hlášky         
        };

        [ComVisible(false)]
        private enum TenderType
        {
            Cash = 'C',
            Card = 'R',
            Check = 'E'
        }

        /// <summary>
        /// The numbers must match the device's TAXGROUP_TYPE values, because LowGetVatEntry casts
        /// that field straight to this enum.
        /// </summary>
        [ComVisible(false)]
        private enum VatEntryType
        {
            TAXFREE = 0,
            VAT = 1,
            INCOICE = 2,
            CONTAINER = 3
        }

        /// <summary>
        /// One department record with its optional day and month sales totals.
        /// </summary>
        [ComVisible(false)]
        private class Dpt
        {
            public string Text { get; set; }
            public int RecNo { get; set; }
            public decimal? DaySaledQuantity { get; set; }
            public decimal? DaySaledPrice { get; set; }
            public decimal? MonthSaledQuantity { get; set; }
            public decimal? MonthSaledPrice { get; set; }
        }

        /// <summary>
        /// The three rounding settings of PRICECONFIG record 1, as plain integers.
        /// </summary>
        [ComVisible(false)]
        private class PriceConfig
        {
            public int RoundDecimals { get; set; }
            public int RoundType { get; set; }
            public int RoundPlace { get; set; }
        }

        [ComVisible(false)]
        private class Unit
        {
            public string Text { get; set; }
            public int RecNo { get; set; }

        }

        /// <summary>
        /// One tax group. VatId is the record number that SALEITEM and PLU_TAXRATE refer to.
        /// </summary>
        [ComVisible(false)]
        private class VatEntry
        {
            public decimal? VatVal { get; set; }
            public int VatId { get; set; }
            public VatEntryType VatType { get; set; }
        }

        [ComVisible(false)]
        private class DiscountItem
        {
            public decimal DiscountCash { get; set; }
            public VatEntry DiscountDph { get; set; }
        }
        #region IDevice
        /// <summary>
        /// Runs TestDevice in its own session, then opens and closes one more session, then reads
        /// PLU records 1 to 30. Any failure is thrown to the caller.
        /// </summary>
        public void Test()
        {
            TestDevice();

            Connect();
            Disconnect();

            ReadPLU(min: 1, countPLU: 30);
        }

        public DeviceType DeviceType => DeviceType.ElcomReg;

        public string MyDeviceName => Config.CashType.GetDescription();
        #endregion
        #region ICash
        public event ShowProgressEventHandler ShowProgress;

        /// <summary>
        /// An exception from a progress handler is swallowed, so it does not interrupt SendBill.
        /// </summary>
        void OnShowProgress(int progress)
        {
            try
            {
                ShowProgress?.Invoke(progress);
            }
            catch
            {

            }
        }
        #endregion
        #region ICash
        /// <summary>
        /// Always reports register 1, and the setter ignores its value.
        /// </summary>
        public int CashNo
        {
            get { return 1; }
            set { }
        }

        /// <summary>
        /// Only the 150 Flexi, 50 Cash and 80 models get the drawer command. Any other model
        /// returns false without contacting the device.
        /// </summary>
        public bool OpenCashDrawer()
        {
            if (!this.is150Flexi && !this.is50Cash && !this.is80)
                return false;

            Connect();
            try
            {
                LowOpenDrawer();
                return true;
            }
            finally
            {
                Disconnect();
            }
        }

        public bool IsDrawerOpened()
        {
            return false;
        }

        public void InitDriver()
        {

        }

        /// <summary>
        /// Prints one fiscal document in a single session. First come the checks, then a scan of
        /// the items. On eKasa devices it then opens the receipt or registers the invoice and sends
        /// the paragon, email and customer. After that it sends the items with their discounts and
        /// the payments. Finally it reads the resulting document and records an Answer on the bill,
        /// then prints any copies.
        /// </summary>
        public bool SendBill(Bill bill)
        {
            if (bill.NonFiscal)
                throw new MessageException(Galviren.Properties.Resources.NonFiscalNotSupported, TraceEventType.Error);

            // Reading DeviceInfoData here may query the device before Connect, which SendCommand
            // allows by connecting on demand.
            if (DeviceInfoData.ProtocolVersionObj < DeviceInfo.Version2_00_00)
                throw new MessageException("Euro pokladňa má starší firmware, ktorý treba najskôr aktualizovať na min. 2.0.0.");

            // On the 50 Smart and 50 Cash only invoice payments are accepted.
            if (bill.BillType != BillType.PaperPayment && (this.DeviceInfoData.DeviceType == CashType.EuroF50Smart || this.is50Cash))
                throw new MessageException("Euro 50 Smart nepodporuje online predaj. Len úhradu faktúry.");

            Connect();
            try
            {
                OnShowProgress(5);

                bool isSale = false, isReturn = false;
                string storneLinkCode = null;
                BillItem tmpBillItem = null;

                // Looks only at Normal items. It notes whether any are sales and any are storno
                // lines. It takes the CanceledLink of the first negative non-container item that
                // has one. For an invoice payment it keeps the first normal item as the invoice
                // line.
                foreach (var itm in bill.BillItems)
                {
                    if (itm == null)
                        continue;
                    if (itm.ItemType != ItemType.Normal)
                        continue;
                    if (itm.SpecificationSale == SaleItemTask.Normal)
                        isSale = true;
                    if (itm.SpecificationSale == SaleItemTask.Storno)
                        isReturn = true;

                    if (itm.Quantity < 0 && String.IsNullOrEmpty(storneLinkCode) && !itm.ReturnableContainer && !String.IsNullOrEmpty(itm.CanceledLink))
                        storneLinkCode = itm.CanceledLink;
                    if (bill.BillType == BillType.PaperPayment && tmpBillItem == null)
                        tmpBillItem = itm;
                }

                // A document cannot mix sale and storno items.
                if (isSale && isReturn)
                    throw new MessageException(Galviren.Properties.Resources.EuroCashError11, TraceEventType.Error);

                if (eKasa)
                {
                    if (bill.BillType == BillType.PaperPayment)
                    {
                        // On eKasa an invoice payment is registered once, from the first item's
                        // price rounded to 2 places. A negative quantity sends RETURNINVOICE with
                        // the price negated.
                        if (tmpBillItem.Quantity > 0)
                            LowRegisterInvoice(tmpBillItem.Name, Round(tmpBillItem.Price.GetValueOrDefault(), 2));
                        else
                            LowReturnInvoice(tmpBillItem.Name, -Round(tmpBillItem.Price.GetValueOrDefault(), 2));
                    }
                    else
                    {
                        // The receipt type is R when any storno item was found and S otherwise.
                        // The storno link refers the return to its earlier document.
                        LowBeginReceipt(bill.NonFiscal ? 'T' : 'R', isReturn ? 'R' : 'S', storneLinkCode);
                    }
                    
                    if(bill != null )
                    {
                        // Both number and date are needed. The number is parsed with 0 as default,
                        // and LowSetParagon ignores a 0.
                        if (bill.EKasaData?.cisloParagon != null && bill != null && bill.EKasaData?.datumParagon != null)
                        {
                            LowSetParagon(bill.EKasaData.cisloParagon.ToInt(0).GetValueOrDefault(), bill.EKasaData.datumParagon);
                        }
                    }
                    
                    if (!string.IsNullOrEmpty(bill?.EKasaData?.email))
                        LowSetEmail(bill.EKasaData.email);

                    // The customer id is sent only with a non-empty code and a type above None.
                    if (!string.IsNullOrEmpty(bill?.CustomerData?.kod) && bill?.CustomerData?.typKod > CustomerIDType.None)
                        LowSetCustomer(bill?.CustomerData?.typKod ?? CustomerIDType.None, bill.CustomerData.kod);
                }


                OnShowProgress(10);

                var recNo = 0;
                decimal totalSum = 0;
                foreach (var itm in bill.BillItems)
                {

                    recNo++;
                    // Item progress runs from 10 to 85 in integer steps. For example, with four
                    // items it reports 28, 47, 66 and 85.
                    OnShowProgress(10 + (recNo * 75 / bill.BillItems.Count));

                    // A TotalSumar line ends the item list, so any lines after it are not sent.
                    if (itm.ItemType == ItemType.TotalSumar)
                        break;

                    if (itm.ItemType != ItemType.Normal)
                        continue;

                    var vatSend = itm.Price ?? 0;
                    var unitPrice = itm.UnitPrice ?? 0;
                    decimal discount = 0;
                    // Items with a zero unit price are skipped entirely and add nothing to the
                    // total.
                    if (unitPrice == 0)
                        continue;

                    // With discount items enabled, a positive quantity with a positive discount
                    // adds the per-unit discount back to the unit price and recomputes the line
                    // total. The discount itself is sent after the item. For example, unit price
                    // 9.00, discountCash 1.00 and quantity 2 send a unit price of 10.000 and a
                    // line of 20.00, then a 2.00 value discount, so the total grows by 18.00.
                    if (Config.SendDiscountItem && !object.Equals(itm.DiscountItem, null))
                    {
                        if ((itm.Quantity ?? 0) > 0 && itm.DiscountItem.discount > 0 && itm.DiscountItem.discountCash > 0)
                        {
                            discount = Round(itm.DiscountItem.discountCash ?? 0, 3);
                            unitPrice = unitPrice + discount;
                            vatSend = (unitPrice * itm.Quantity) ?? 0;
                        }
                    }


                    // The device gets unit prices with 3 decimal places, while line totals and the
                    // running total use 2.
                    unitPrice = Round(unitPrice, 3);
                    vatSend = Round(vatSend, 2);

                    // Containers must use the CONTAINER group and invoice lines the INCOICE group.
                    // Every other item is matched by its rate in LowGetVat.
                    VatEntryType? vatType = null;
                    if (itm.ReturnableContainer)
                        vatType = VatEntryType.CONTAINER;
                    else if (bill.BillType == BillType.PaperPayment)
                        vatType = VatEntryType.INCOICE;

                    var vat = LowGetVat(itm.Dph.Value ?? 0, vatType);

                    var name = itm.Name;

                    //ak ide o fakturu, tak sa tolko nepise doklad, ale len fakturovany text
                    if (bill.BillType == BillType.PaperPayment)
                    {
                        // Without eKasa each line is its own invoice, positive or returned. On
                        // eKasa the invoice was registered before the loop, so lines send nothing
                        // here but still add to the total.
                        if (!eKasa)
                        {
                            if (itm.Quantity > 0)
                                LowRegisterInvoice(name, vatSend);
                            else
                                LowReturnInvoice(name, -vatSend);
                        }
                    }
                    else
                    {
                        // Positive quantities are sold and negative ones returned with a positive
                        // quantity. A zero quantity sends nothing but its line total still counts.
                        // The VAT exclusion reason is sent as the special regulation only for
                        // zero-rated items.
                        if (itm.Quantity > 0)
                            LowSaleItem(name, unitPrice, vat.VatId, itm.ReturnableContainer ? SaleItemType.ReturnableContainer : SaleItemType.Normal, itm.Quantity ?? 0, itm.UnitText, itm.Dph.Value == 0 ? itm.VATExcludeReason.ToString() : "");
                        else if (itm.Quantity < 0)
                            LowReturnItem(name, unitPrice, vat.VatId, itm.ReturnableContainer ? SaleItemType.ReturnableContainer : SaleItemType.Normal, (itm.Quantity ?? 0) * -1, itm.UnitText, itm.Dph.Value == 0 ? itm.VATExcludeReason.ToString() : "");
                    }

                    //prideleni prirazok a zlav
                    if (discount > 0)
                    {
                        var sumaSlevy = Round(discount * (itm.Quantity ?? 0), 2);
                        totalSum -= sumaSlevy;
                        LowSendPriceAdjust(AdjustType.Discount, AdjustStyle.Value, sumaSlevy);
                    }

                    totalSum += vatSend;
                }

                OnShowProgress(80);

                // Rounding from the bill is added to the total that the payments must cover.
                if ((bill.RoundingTotal?.PaymentValue ?? 0) != 0)
                    totalSum += bill.RoundingTotal?.PaymentValue ?? 0;

                try
                {
                    // The device finishes the receipt during payment, so replies get 20 s.
                    // Afterwards the timeout is set to config.Timeout rather than the previous
                    // value.
                    SerialPort.ReadTimeout = 20000;

                    decimal totalSumPayed = 0;
                    // Sends each payment in order, skipping those with no medium, a non-positive
                    // value, or Credit. The loop stops once the amount paid exceeds the total, and
                    // the check comes before sending. For example, with a total of 18 and payments
                    // of 10, 10 and 5, the first two are sent and the 5 is not.
                    foreach (var itm in bill.Payments)
                    {
                        if (totalSumPayed > totalSum)
                            break;

                        if (itm.MediumOfPayment == MediumOfPayment.None || itm.PaymentValue <= 0)
                            continue;

                        if (itm.MediumOfPayment == MediumOfPayment.Credit)
                            continue;

                        LowSendPayment(itm.PaymentValue, GetModeOfPaymentId(itm.MediumOfPayment), CurrencyType.National, "");
                        totalSumPayed += itm.PaymentValue;
                    }

                    OnShowProgress(90);
                    // A positive total that is not fully covered is completed with a cash payment
                    // of the remainder. A zero or negative total, as in returns, closes with a
                    // cash payment that has an empty amount.
                    if (totalSum > 0)
                    {
                        if (totalSumPayed < totalSum)
                            LowSendPayment(totalSum - totalSumPayed, TenderType.Cash, CurrencyType.National, "");
                    }
                    else
                        LowSendPayment(null, TenderType.Cash, CurrencyType.National, "");
                }
                finally
                {
                    SerialPort.ReadTimeout = config.Timeout;
                }

                OnShowProgress(99);
                // The document number and date from the device are written back onto the bill and
                // used for the Answer.
                var doc = LowGetLastBill();
                bill.NewBillNo = doc.No;
                bill.NewBillSaleDate = doc.Day;

                var answer = new Answer
                {
                    BillNo = bill.NewBillNo,
                    IsError = false,
                    Command = Command.Sale,
                    DeviceIsReady = true,
                    EventType = TraceEventType.Information,
                    EventTypeApp = TraceEventType.Information,
                    ServerIsOn = true,
                    Time = bill.NewBillSaleDate
                };

                if (bill.ReturnedAnswerCollection == null)
                    bill.ReturnedAnswerCollection = new AnswerCollection();
                bill.ReturnedAnswerCollection.Add(answer);

                // On eKasa a UID or OKP updates the bill's eKasa data. An OKP without a UID turns
                // the answer into a warning with the not-sent message. A nonzero error code turns
                // it into an error, and the raw device state is logged.
                if (eKasa)
                {
                    if (doc.UID != null || doc.OKP != null)
                    {
                        if (doc.UID == null)
                        {
                            answer.EventType = TraceEventType.Warning;
                            answer.Message = Galviren.Properties.Resources.EKasa_DocumentNotSent;
                        }

                        bill.EKasaData = (bill.EKasaData ?? EKasaData.Empty).With(doc.UID, doc.OKP, answer.Message, (answer.EventType == TraceEventType.Error) ? 1 : 0);
                    }

                    if (doc.ErrorCode != 0)
                    {
                        answer.EventType = TraceEventType.Error;
                        answer.Message = doc.ErrorMessage;
                        GlobalGalviren.ServerManager.LogAction($"Odpoveď zo zariadenia {doc.Status}, kod {doc.ErrorCode}, text {doc.ErrorMessage}, UID {doc.UID}, OKP {doc.OKP}, číslo {doc.No}");
                    }

                    answer.EventTypeApp = answer.EventType;
                }

                // Copies are printed only when the answer is Information or Warning. Their number
                // is CountOfCopies. For invoice payments with no copies requested,
                // AutoInvoicePaperCopy is used instead.
                if (answer.EventType == TraceEventType.Information
                            || answer.EventType == TraceEventType.Warning)
                {
                    var count = bill.CountOfCopies ?? 0;
                    if (count < 1 && bill.BillType == BillType.PaperPayment && config.AutoInvoicePaperCopy > 0)
                        count = config.AutoInvoicePaperCopy;
                    for (int i = 0; i < count; i++)
                    {
                        LowDuplicate();
                    }
                }

                GlobalGalviren.LogStat(bill);
                return true;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Maps a payment medium to the device tender. Cash and QR go out as Cash. Meal tickets,
        /// cheques and credit go out as Check. Card and bank transfer go out as Card. Anything else
        /// goes out as Cash.
        /// </summary>
        private TenderType GetModeOfPaymentId(MediumOfPayment mop)
        {
            switch (mop)
            {
                case MediumOfPayment.QRTransaction:
                case MediumOfPayment.Cash:
                    return TenderType.Cash;
                case MediumOfPayment.EatTicket:
                case MediumOfPayment.Cheque:
                    return TenderType.Check;
                case MediumOfPayment.BankTransaction:
                case MediumOfPayment.CreditCard:
                    return TenderType.Card;
                case MediumOfPayment.Credit:
                    return TenderType.Check;
                default:
                    return TenderType.Cash;
            }
        }

        public bool XReport()
        {
            throw new MessageException(Galviren.Properties.Resources.EuroCashError12);
        }

        /// <summary>
        /// Prints the daily fiscal Z report and then reads the report number. A failure to read the
        /// number is reported and treated as 0.
        /// </summary>
        public DayReportInfo DayReport()
        {
            Connect();
            try
            {
                LowMakeReport(ReportType.FISCAL_Z, "DAILY");
                Int32 no = 0;

                try
                {
                    no = LowGetLastReportNo();
                }
                catch (Exception ex)
                {
                    no = 0;
                    GlobalGalviren.HandleException(ex, false, Galviren.Properties.Resources.EuroCashError13);
                }

                // eKasa's GETFISCALINFO has no report number (the document state, then the
                // receipt number), so there the drawer report follows without one.
                if (no > 0 || this.eKasa)
                {
                    LowMakeReport(ReportType.DRAWER_Z, "DAILY");
                }
                return new DayReportInfo { ReportPrinted = true, ReportNo = no };
            }
            finally
            {
                Disconnect();
            }
        }

        public MonthReportInfo MonthReport()
        {
            throw new MessageException(Galviren.Properties.Resources.NotSupportedCommand);
        }

        public bool CopyLastMonthReport()
        {
            throw new MessageException(Galviren.Properties.Resources.NotSupportedCommand);
        }

        /// <summary>
        /// TestDevice connects and disconnects by itself. Its inner Connect is a no-op here, and
        /// the outer Disconnect finds the session closed and only closes the port.
        /// </summary>
        public bool TestPrinter()
        {
            Connect();
            try
            {
                return TestDevice();
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// When the fiscal info cannot be read, LowGetLastBill returns an empty DocInfo, and its
        /// number is returned.
        /// </summary>
        public int GetLastBillNo()
        {
            Connect();
            try
            {
                return LowGetLastBill()?.No ?? 0;
            }
            finally
            {
                Disconnect();
            }
        }

        public bool CopyLastBill()
        {
            Connect();
            try
            {
                LowDuplicate();
                return true;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Only the date, hour and minute reach the device, as LowSetDateTime drops seconds.
        /// </summary>
        public bool SetTime(DateTime dateTime)
        {
            Connect();
            try
            {
                LowSetDateTime(dateTime);
                return true;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// A device value that does not parse gives a null here, and .Value then throws
        /// InvalidOperationException.
        /// </summary>
        public DateTime GetDateTime()
        {
            Connect();
            try
            {
                var time = LowGetDateTime();
                return time.Value;
            }
            finally
            {
                Disconnect();
            }
        }

        public bool CopyLastDayReport()
        {
            throw new MessageException(Galviren.Properties.Resources.NotSupportedCommand);
        }

        public bool PrintFreeText(string text)
        {
            throw new MessageException(Galviren.Properties.Resources.NotSupportedCommand);
        }
        #endregion

        #region ICustomerDisplay
        /// <summary>
        /// All display calls are forwarded to the external devices whose codes are listed in the
        /// configuration. The register itself is not contacted.
        /// </summary>
        public void DisplayRunDemo()
        {
            GlobalGalviren.DoOnExternalDevice(c => c.DisplayRunDemo(), Config.ExternDisplayCodes);
        }

        public void DisplayText(int position, string text)
        {
            GlobalGalviren.DoOnExternalDevice(c => c.DisplayText(position, text), Config.ExternDisplayCodes);
        }
        public void DisplayClear()
        {
            GlobalGalviren.DoOnExternalDevice(c => c.DisplayClear(), Config.ExternDisplayCodes);
        }

        /// <summary>
        /// A null payload is ignored rather than forwarded.
        /// </summary>
        public void DisplayData(DisplayData data)
        {
            if (data == null)
                return;
            GlobalGalviren.DoOnExternalDevice(c => c.DisplayData(data), Config.ExternDisplayCodes);
        }
        #endregion
        #region ICash

        /// <summary>
        /// Records cash paid in, with a 20 s timeout because the device prints a document. Then the
        /// resulting document is read. On eKasa a nonzero error code throws after the eKasa data is
        /// built, and the finally block still disconnects and resets the timeout.
        /// </summary>
        public CommandReturnInfo CashIn(decimal val, string text, MediumOfPayment? mop)
        {
            Connect();
            try
            {
                SerialPort.ReadTimeout = 20000;
                LowMediumIn(val, text);
                var doc = LowGetLastBill();
                var result = new CommandReturnInfo();
                result.DocumentNo = doc.No;
                result.DocumentDate = doc.Day;
                if (eKasa)
                {
                    result.EKasaData = new EKasaData(EKasaSaleMode.Send, 0, doc.UID, doc.OKP, null, null, null, null, null);
                    if (doc.ErrorCode != 0)
                    {
                        throw new MessageException(doc.ErrorMessage, TraceEventType.Error, true);
                    }
                }
                return result;
            }
            finally
            {
                Disconnect();
                SerialPort.ReadTimeout = config.Timeout;
            }
        }

        /// <summary>
        /// Same flow as CashIn, but the payment medium is passed on, so credit card withdrawals use
        /// tender 'E'.
        /// </summary>
        public CommandReturnInfo CashOut(decimal val, string text, MediumOfPayment? mop)
        {
            Connect();
            try
            {
                SerialPort.ReadTimeout = 20000;
                LowMediumOut(val, text, mop: mop);
                var doc = LowGetLastBill();
                var result = new CommandReturnInfo();
                result.DocumentNo = doc.No;
                result.DocumentDate = doc.Day;
                if (eKasa)
                {
                    result.EKasaData = new EKasaData(EKasaSaleMode.Send, 0, doc.UID, doc.OKP, null, null, null, null, null);
                    if (doc.ErrorCode != 0)
                    {
                        throw new MessageException(doc.ErrorMessage, TraceEventType.Error, true);
                    }
                }
                return result;
            }
            finally
            {
                Disconnect();
                SerialPort.ReadTimeout = config.Timeout;
            }
        }

        public JournalStateInfo GetJournalMemoryState()
        {
            throw new MessageException(Galviren.Properties.Resources.NotSupportedCommand);
        }

        public void ExportJournalToExternDevice()
        {
            throw new MessageException(Galviren.Properties.Resources.NotSupportedCommand);
        }

        public void PrintIntervalReport(IntervalReport report)
        {
            throw new MessageException(Galviren.Properties.Resources.EuroCashError14);
        }

        public void AffirmCurrentInspectionRequest()
        {

        }

        public bool GetTestModeState()
        {
            return false;
        }

        /// <summary>
        /// Matches when the port number equals the configured one and the lowercased friendly name
        /// contains one of three fixed fragments.
        /// </summary>
        public bool CheckPortIdentity(PortChangeEventArgs e)
        {
            return Config.Port == e.COMPortNo && (e.PortFriendlyName.ToLower().IndexOf("elcom") > -1 || e.PortFriendlyName.ToLower().IndexOf("euro-50") > -1 || e.PortFriendlyName.ToLower().IndexOf("euro-150") > -1);
        }
        #endregion

        #region ICustomerDisplay

        public event DeviceState4.ChangeStateHandler ChangeState;
        #endregion

        #region  test device
        /// <summary>
        /// Checks that the device answers and loads the VAT table, which stays cached. With
        /// fullTest set, it also checks the clock once on non-eKasa devices and reloads the device
        /// info.
        /// </summary>
        public bool TestDevice(int situation = 0)
        {
            /*
                0	- vseobecny test
                1	- po vypis dennej uzavierky
            */
            if (situation == 1)
                fullTest = true;

            testDeviceMethodCounter++;
            Connect();
            try
            {
                LowGetDeviceState();
                LowGetVatTable(false);

                if (fullTest)
                {
                    if (!datetimeControledOnce && Config.CheckDateTime && !eKasa)
                    {
                        var clockTime = LowGetDateTime().Value;
                        var testTimeSpan = DateTime.Now - clockTime;
                        // The clock is corrected only when the difference lies strictly between
                        // the configured minimum and maximum minutes, and is then read again. For
                        // example, with minimum 2, maximum 60 and tolerance 5, a 10-minute offset
                        // is corrected and passes. A 120-minute offset is not corrected and then
                        // fails the tolerance check.
                        if (Config.TimeAutoCorrection && Math.Abs(testTimeSpan.TotalMinutes) > Config.TimeAutoCorrectionMin && Math.Abs(testTimeSpan.TotalMinutes) < Config.TimeAutoCorrectionMax)
                        {
                            try
                            {
                                LowSetDateTime(DateTime.Now);
                                var msg = string.Format(Galviren.Properties.Resources.EuroCashError05, DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), clockTime.ToString("dd.MM.yyyy HH:mm:ss"));
                                GlobalGalviren.HandleMessage(TraceEventType.Warning, msg, false, false, "Euro");

                                clockTime = LowGetDateTime().Value;
                                testTimeSpan = DateTime.Now - clockTime;
                            }
                            catch (Exception ex)
                            {
                                // A failed correction is reported as a warning only. The tolerance
                                // check below still decides whether the test fails.
                                var msg = string.Format(Galviren.Properties.Resources.EuroCashError06, DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), clockTime.ToString("dd.MM.yyyy HH:mm:ss"));

                                var ex2 = new MessageException(ex.Message, TraceEventType.Warning, ex) { LogEvent = true };

                                GlobalGalviren.HandleException(ex2, false, msg, TraceEventType.Warning, null, null);
                            }
                        }

                        if (Math.Abs(testTimeSpan.TotalMinutes) > Config.CheckDateTimeTolerance)
                            throw new MessageException(string.Format(Galviren.Properties.Resources.EuroCashError07, DateTime.Now.ToString("dd.MM.yyy HH:mm:ss"), clockTime.ToString("dd.MM.yyy HH:mm:ss")));

                        // Set only after a passing check, so a failed or aborted check runs again
                        // on the next call.
                        datetimeControledOnce = true;
                    }

                    LowGetDeviceInfo();
                }

                return true;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                Disconnect();
            }
        }
        #endregion


        #region  plu
        /// <summary>
        /// Writes only the PLUs whose number fits the device capacity. Afterwards it throws if any
        /// were beyond it, by which point the fitting items are already stored. A cancel through
        /// the progress form stops the upload partway through.
        /// </summary>
        internal void SendPLUWithQuantity(PLUCollection pluCollection)
        {
            Connect();
            try
            {
                Progress.ProgressForm.ProgressSet(pluCollection.Count, Galviren.Properties.Resources.PLUSendingInProgress + "...");
                Progress.ProgressForm.ProgressValue = 0;

                var count = 0;
                foreach (var item in pluCollection.Where(x => x.PluNumber <= LowCountPLU))
                {
                    Progress.ProgressForm.ProgressText = Galviren.Properties.Resources.PLUSendingInProgress + " " + item.Name + "...";
                    Progress.ProgressForm.ProgressMaximum = pluCollection.Count;

                    ++count;
                    Progress.CheckReguestToCloseAndThrowException();
                    Progress.ProgressForm.ProgressValue = count;
                    this.LowSetPLU(item);
                }

                if (pluCollection.Any(x => x.PluNumber > LowCountPLU))
                    throw new MessageException(String.Format(Galviren.Properties.Resources.EuroCashError08, LowCountPLU, pluCollection.Where(x => x.PluNumber > LowCountPLU).Count(), pluCollection.Count));
            }
            finally
            {
                Disconnect();
            }
        }

        internal void DeletePLU(PLUCollection pluCollection)
        {
            Connect();
            try
            {

                // Each PLU is cleared with its own RESETREC, so a failure leaves the earlier ones
                // already cleared.
                foreach (var item in pluCollection)
                {
                    LowResetRecord(Table.PLU, item.PluNumber, 1);
                }
            }
            finally
            {
                Disconnect();
            }

        }

        /// <summary>
        /// Reads count consecutive PLU records starting at min; for example min 1 with count 30
        /// reads records 1 to 30. Without a count, the whole device capacity is read. The VAT table
        /// is loaded first, so the rate lookups in LowGetPLU use the cache.
        /// </summary>
        internal PLUCollection ReadPLU(int min, int? countPLU = null)
        {
            Connect();
            try
            {
                var vat = LowGetVatTable(false);

                var count = countPLU ?? LowCountPLU;

                var result = new PLUCollection();
                Progress.ProgressForm.ProgressSet(count, Galviren.Properties.Resources.PLUReadingInProgress + "...");
                Progress.ProgressForm.ProgressValue = 0;
                for (int i = 0; i < count; i++)
                {
                    // The maximum is set again during the first three iterations only.
                    if (i < 3)
                        Progress.ProgressForm.ProgressMaximum = count;

                    Progress.CheckReguestToCloseAndThrowException();
                    Progress.ProgressForm.ProgressValue = i;
                    result.Add(LowGetPLU(i + min));
                }


                return result;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Wraps each PLU read by ReadPLU with its stored total quantity and amount.
        /// </summary>
        internal SaledPLUCollection ReadReportPLU(int min, int? count = null)
        {
            var pluCollection = this.ReadPLU(min, count);

            var result = new SaledPLUCollection();
            foreach (var itm in pluCollection)
            {
                result.Add(new SaledPLU { PLU = itm, TotalQuantity = itm.TotalQuantity, TotalSum = itm.TotalSum });
            }

            return result;
        }

        /// <summary>
        /// Reads every PLU on the device and keeps those with a nonzero total quantity, including
        /// negative ones.
        /// </summary>
        internal SaledPLUCollection ReadSaledPLUCollection()
        {
            var result1 = this.ReadReportPLU(1, LowCountPLU);
            var result2 = new SaledPLUCollection();

            foreach (var itm in result1.Where(x => x.TotalQuantity != 0))
            {
                result2.Add(itm);
            }

            return result2;
        }

        /// <summary>
        /// Runs the PLU Z report over records 1 to the device capacity, printed or not as
        /// requested.
        /// </summary>
        internal void DeleteSaledPLU(bool printReport)
        {
            Connect();
            try
            {
                LowMakePLUReport(printReport, 1, LowCountPLU);
            }
            finally
            {
                Disconnect();
            }

        }
        #endregion



        #region  dpt
        /// <summary>
        /// Writes department names cut to 18 characters. Numbers above 2 on the 50 Cash, or above
        /// 20 otherwise, are skipped. The error for skipped numbers is thrown only after the others
        /// are written.
        /// </summary>
        public void SendDPTCollection(DPTCollection dptCollection, int DecimalsPrice)
        {
            Connect();
            bool maxDPTExceeded = false;
            try
            {
                Progress.ProgressForm.ProgressSet(dptCollection.Count, Galviren.Properties.Resources.DPTSendingInProgress + "...");
                Progress.ProgressForm.ProgressValue = 0;
                int counter = 1;
                foreach (var item in dptCollection)
                {
                    Progress.ProgressForm.ProgressMaximum = dptCollection.Count;
                    Progress.CheckReguestToCloseAndThrowException();
                    Progress.ProgressForm.ProgressValue = counter;


                    if (item.DPTNumber > ((is50Cash) ? 2 : 20))
                    {
                        maxDPTExceeded = true;
                        continue;
                    }
                    var list = new StringParameterList();

                    list.Add("DPT_NAME", item.Name.Length > 18 ? item.Name.Substring(0, 18) : item.Name, false);

                    LowSetRecord(Table.DPT, item.DPTNumber, list);

                    counter++;


                }

                if (maxDPTExceeded)
                    throw new MessageException(Galviren.Properties.Resources.EuroCashError09);
            }
            finally
            {
                Disconnect();
            }
        }
        #endregion
        #region  dph
        public void SendDPH(DPHCollection dphCollection)
        {
        }

        /// <summary>
        /// Lists the cached tax groups as DPH entries. A group without a rate shows as 100, and the
        /// name is the VatType enum name.
        /// </summary>
        public DPHCollection ReadDPH()
        {
            Connect();
            try
            {
                var result = new DPHCollection();
                foreach (var itm in this.LowGetVatTable(false))
                {
                    result.Add(new DPH { DphIndex = itm.VatId, DphVal = itm.VatVal ?? 100, Name = itm.VatType.ToString() });
                }
                return result;
            }
            finally
            {
                Disconnect();
            }
        }
        #endregion
        #region units

        /// <summary>
        /// Writes the names to MEASUREUNIT records in list order starting at record 1, each cut to
        /// 3 characters. For example, "kilogram" is stored as "kil".
        /// </summary>
        public void SendUnitItems(List<string> units)
        {
            Connect();
            try
            {
                int counter = 1;
                foreach (var item in units)
                {
                    var list = new StringParameterList();

                    list.Add("MEASUREUNIT_NAME", item.Length > 3 ? item.Substring(0, 3) : item, false);
                    LowSetRecord(Table.MEASUREUNIT, counter, list);
                    counter++;

                }
            }
            finally
            {
                Disconnect();
            }
        }



        #endregion

    }
}
