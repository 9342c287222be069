/*
 * Runs card payments, bank-link tests and day reports on a payment terminal through one
 * PayTermEcrComm connection. Each public operation opens the connection, sends one command frame
 * built by PacketTB5, and waits for the terminal to acknowledge it. It then polls for a reply
 * until a deadline, parses the reply back into a PacketTB5 and copies its fields into PayData or
 * DayReportInfo. The connection is closed in a finally block on every path. Receipt texts found in
 * replies are queued in the shared printMessages list under "C" and "M". They are sent to external
 * printers only after the terminal is disconnected, and each operation clears that list before it
 * starts.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Galviren.Models.Devices;
using System.Globalization;
using System.Text.RegularExpressions;
using Galviren.Devices.PayTerm.Properties;
using System.Net.Sockets;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Tools;

namespace Galviren.Devices.PayTerm {
    public class PayTermEcrv5Driver : IOutputDriver, IDisposable, ITerminal, IOutputDriverLog {
        public event LogDeviceEventHandler LogDevice;

        /// <summary>
        /// Any exception from a subscriber is swallowed, so a failing log handler cannot abort a
        /// payment or leave the port open. The comm object also logs through this method, because
        /// the constructor sets it as its LogAction.
        /// </summary>
        internal void OnLogDevice(string text, TraceEventType eventType = TraceEventType.Information) {
            try {
                LogDevice?.Invoke(new LogDeviceArgs(text, eventType));
            } catch {
            }
        }

        private bool IsDebug => Config.IsDebugMode;

        /// <summary>
        /// Field separator inside a reply, and the byte that ends a customer receipt before it is
        /// appended to PayData.text.
        /// </summary>
        private const int FS = 0x1C;

        /// <summary>
        /// Each value is the single character that ToSend writes as the first byte after STX, so
        /// the char values are the wire command codes.
        /// </summary>
        internal enum CommandTB5 {
            SALE = 'S',
            SALE_CASHBACK = 'B',
            CASH_ADVANCE = 'M',
            QUASI_CASH = 'Q',
            REFUND = 'R',
            CANCELLATION = 'C',
            PREV_RESULT = 'r',
            TOTALS = 'T',
            SUBTOTALS = 't',
            HANDSHAKE = 'H',
            TRAN_COUNT = 'N',
            TRAN_DATA = 'D',
        };

        /// <summary>
        /// One terminal frame: a command plus a key/value list in which each key is one character.
        /// Outgoing packets are built from a ListData and serialized with ToSend. Incoming ones are
        /// parsed from the received string, and the typed properties read their fields by key.
        /// </summary>
        internal class PacketTB5 {
            private PayTermEcrComm.ListData data = null;

            /// <summary>
            /// Created lazily, so the getters below never see a null list, even when a null list
            /// was passed to a constructor.
            /// </summary>
            public PayTermEcrComm.ListData Data {
                get {
                    if (this.data == null) {
                        this.data = new PayTermEcrComm.ListData();
                    }
                    return this.data;
                }
                set {
                    this.data = value;
                }
            }

            public CommandTB5 Command = CommandTB5.SALE;

            /// <summary>
            /// DeclineLocal is the default, so a reply that is too short or not in the expected
            /// format reads as a local decline.
            /// </summary>
            public PayResult PayResult { get; set; } = PayResult.DeclineLocal;

            public PacketTB5(CommandTB5 command, PayTermEcrComm.ListData data = null) {
                this.Command = command;
                this.Data = data;
            }

            /// <summary>
            /// Expected reply layout: result digit, FS, then FS-separated items, each being a
            /// one-character key followed by its value. For example
            /// "0&lt;FS&gt;R0000&lt;FS&gt;A1234" gives PayResult from '0', R = "0000" and A =
            /// "1234". Strings shorter than 5 characters, or without FS in position 1, leave
            /// Command, PayResult and Data at their defaults.
            /// </summary>
            public PacketTB5(string data, CommandTB5 command = CommandTB5.SALE) {
                if (string.IsNullOrEmpty(data) || data.Length < 5) {
                    return;
                }
                if (data[1] == FS) { //oddelovac vnutornych
                    // The first character is converted through ToInt(9) and cast straight to the
                    // PayResult enum, so digit values must match that enum's numbering.
                    this.PayResult = (PayResult)data[0].ToString().ToInt(9).Value;
                    Command = command;
                    PayTermEcrComm.ListData list = new PayTermEcrComm.ListData();
                    // Only the text after the result digit and its separator is split. Each item's
                    // first character becomes the key and the rest becomes the value.
                    string[] items = data.Substring(2).Split((char)FS);
                    foreach (var item in items) {
                        list.AddData(item.Substring(0, 1), item.Substring(1));
                    }
                    Data = list;
                }
            }

            /// <summary>
            /// Only codes above 1000 count as errors, with 1202 and 1401 exempt: 1001 is an error,
            /// 1202 is not, and 50 is not.
            /// </summary>
            public bool IsError {
                get {
                    int errNo = this.ResponseCode;
                    return (errNo > 1000 && errNo != 1202 && errNo != 1401);
                }
            }

            /// <summary>
            /// Fallback order: terminal text "T", then display text "L", then the resource text for
            /// the numeric code in "R".
            /// </summary>
            public string ResponseMessage {
                get {
                    string resp = (string)this.Data.GetData("T")?.Value;
                    if (string.IsNullOrEmpty(resp)) {
                        resp = (string)this.Data.GetData("L")?.Value;
                    }
                    if (!string.IsNullOrEmpty(resp)) {
                        return resp;
                    }
                    return ToErrorMessage(this.ResponseCode);
                }
            }

            public int ResponseCode {
                get {
                    return  this.Data.GetDataValue<int>("R");
                }
            }

            public string DisplayMessage {
                get {
                    return this.Data.GetDataValue<string>("L");
                }
            }

            public string PrintMessage {
                get {
                    return this.Data.GetDataValue<string>("u");
                }
            }

            public string PrintMerchantMessage {
                get {
                    return this.Data.GetDataValue<string>("v");
                }
            }

            public char RqInputDevice {
                get {
                    return this.Data.GetDataValue<char>("Z");
                }
            }

            public string RqInputDeviceVals {
                get {
                    return this.Data.GetDataValue<string>("V");
                }
            }


            /// <summary>
            /// Field "t" must match yyyy-MM-dd HH:mm:ss exactly, for example "2020-01-31 14:05:09".
            /// A missing or malformed value yields the current local time instead of throwing.
            /// </summary>
            public DateTime PayDateTime {
                get {
                    try {
                        return DateTime.ParseExact(this.Data.GetDataValue<string>("t"), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    } catch (Exception) {

                    }
                    return DateTime.Now;
                }
            }

            public string PayAuthCode {
                get {
                    return this.Data.GetDataValue<string>("A");
                }
            }

            public string PayTerminalID {
                get {
                    return this.Data.GetDataValue<string>("D");
                }
            }

            public string PayVariableSymbol {
                get {
                    return this.Data.GetDataValue<string>("s");
                }
                set {
                    this.Data.AddData("s", value);
                }
            }

            public string PayApplicationLabel {
                get {
                    return this.Data.GetDataValue<string>("l");
                }
            }

            public string PayTransactionID {
                get {
                    return this.Data.GetDataValue<string>("I");
                }
                set {
                    this.Data.AddData("I", value);
                }
            }

            /// <summary>
            /// A blank character means the field was not reported, which gives null. Otherwise only
            /// 'Y' gives true.
            /// </summary>
            public bool? PayPIN {
                get {
                    char vr = this.Data.GetDataValue<char>("P"); // 'Y' or 'N'
                    return (vr == ' ') ? null : (bool?)(vr == 'Y');
                }
            }
            public bool? PaySign {
                get {
                    char vr = this.Data.GetDataValue<char>("P"); // 'S' or 'N'
                    return (vr == ' ') ? null : (bool?)(vr == 'S');
                }
            }

            /// <summary>
            /// The card field may carry extra comma-separated parts, and only the text before the
            /// first comma is returned. If Split throws, the raw value is returned.
            /// </summary>
            public string PayCardNo {
                get {
                    string pan = this.Data.GetDataValue<string>("C");
                    try {
                        return pan.Split(',')[0];
                    } catch (Exception) {
                        return pan;
                    }
                }
            }

            /// <summary>
            /// Falls back to "UTF-8" when field "e" is null or empty.
            /// </summary>
            public string Encoding {
                get {
                    string enc = this.Data.GetDataValue<string>("e");
                    if (!enc.IsNullOrEmpty()) {
                        return enc;
                    }
                    return "UTF-8";
                }
            }

            public string PayCardBrand {
                get {
                    return this.Data.GetDataValue<string>("B");
                }
            }

            public decimal PayAuthorizedAmount {
                get {
                    return this.Data.GetDataValue<decimal>("b");
                }
            }

            public decimal PayTransactionAmount {
                get {
                    return this.Data.GetDataValue<decimal>("c");
                }
            }

            /// <summary>
            /// Any value other than 'M' or 'L', including a missing field, is reported as "Pay".
            /// </summary>
            public string PayCardType {
                get {
                    char vr = this.Data.GetDataValue<char>("O"); // 'M' or 'S' or 'L'
                    switch (vr) {
                        case 'M': return "Meal";
                        case 'L': return "Loyalty";
                        default: return "Pay";
                    }
                }
            }

            /// <summary>
            /// Maps interface code 1, 2 or 3 to a name. Any other number, including 0, gives
            /// "Unknow".
            /// </summary>
            public string PayCardInterface {
                get {
                    int vr = this.Data.GetDataValue<int>("k"); // 0 - ?, 1 - magstripe, 2 - chip, 3 - CTLS
                    switch (vr) {
                        case 3: return "CTLS";
                        case 2: return "Chip";
                        case 1: return "Magstripe";
                        default: return "Unknow";
                    }
                }
            }

            public bool PrintPOS {
                get {
                    return this.Data.GetDataValue<char>("x") == '1' && this.Data.GetDataValue<int>("x") == 1;
                }
                set {
                    this.Data.AddData("x", value ? 1 : 0);
                }
            }
            public bool PrintFormated {
                get {
                    return this.Data.GetDataValue<char>("w") == '1' && this.Data.GetDataValue<int>("w") == 1;
                }
                set {
                    this.Data.AddData("w", value ? 1 : 0);
                }
            }


            #region Utils

            /// <summary>
            /// Maps known terminal codes to localized texts. Code 0 gives an empty string, and any
            /// unlisted code is formatted into the generic unknown-error text.
            /// </summary>
            private string ToErrorMessage(int errNo) {
                switch (errNo) {
                    case 0:
                        return "";
                    case 50:
                        return PayResources.PayTermErrMsgUnknow;
                    case 1001:
                        return PayResources.PayTermErrMsg1001;
                    case 1002:
                        return PayResources.PayTermErrMsg1002;
                    case 1003:
                        return PayResources.PayTermErrMsg1003;
                    case 1004:
                        return PayResources.PayTermErrMsg1004;
                    case 1005:
                        return PayResources.PayTermErrMsg1005;
                    case 1006:
                        return PayResources.PayTermErrMsg1006;
                    case 1007:
                        return PayResources.PayTermErrMsg1007;
                    case 1008:
                        return PayResources.PayTermErrMsg1008;
                    case 1009:
                        return PayResources.PayTermErrMsg1009;
                    case 1100:
                        return PayResources.PayTermErrMsg1100;
                    case 1101:
                        return PayResources.PayTermErrMsg1101;
                    case 1102:
                        return PayResources.PayTermErrMsg1102;
                    case 1103:
                        return PayResources.PayTermErrMsg1103;
                    case 1104:
                        return PayResources.PayTermErrMsg1104;
                    case 1105:
                        return PayResources.PayTermErrMsg1105;
                    case 1106:
                        return PayResources.PayTermErrMsg1106;
                    case 1201:
                        return PayResources.PayTermErrMsg1201;
                    case 1202:
                        return PayResources.PayTermErrMsg1202;
                    case 1400:
                        return PayResources.PayTermErrMsg1400;
                    case 1401:
                        return PayResources.PayTermErrMsg1401;
                    case 1402:
                        return PayResources.PayTermErrMsg1402;
                    case 1500:
                        return PayResources.PayTermErrMsg1500;
                    case 1501:
                        return PayResources.PayTermErrMsg1501;
                    case 1502:
                        return PayResources.PayTermErrMsg1502;
                    case 1503:
                        return PayResources.PayTermErrMsg1503;
                    case 1504:
                        return PayResources.PayTermErrMsg1504;
                    case 2000:
                        return PayResources.PayTermErrMsg2000;
                    case 2001:
                        return PayResources.PayTermErrMsg2001;
                    case 2002:
                        return PayResources.PayTermErrMsg2002;
                    case 2999:
                        return PayResources.PayTermErrMsg2999;
                    default:
                        return string.Format(PayResources.PayTermErrMsgUnknow, errNo);
                }
            }

            /// <summary>
            /// Frame layout: STX(2), command byte, encoded fields, ETX(3), checksum byte. The
            /// checksum is computed over command through ETX only, before STX is put in front of
            /// them.
            /// </summary>
            public byte[] ToSend() {
                List<byte> result = new List<byte>();
                List<byte> all1 = new List<byte>();

                // Version and client name are added to every outgoing frame, overwriting the
                // list's "V" and "z" entries if AddData replaces existing keys.
                Data.AddData("V", "1.00");
                Data.AddData("z", "PosClient");

                if (this.Data != null) {
                    var a = Data?.ToArray();
                    all1 = ToByte(a);
                }

                // The command enum is cast to its char and encoded, and only the first byte is
                // kept as the command code.
                result.Add(ToByte((char)Command).First());
                result.AddRange(all1);
                result.Add(3);

                byte res = PayTermEcrComm.GetCRC(result.ToArray(), result.Count);
                // STX is inserted only after the checksum is taken, which keeps it out of the CRC
                // input.
                result.Insert(0, 2);
                result.Add(res);
                return result.ToArray();
            }

            /// <summary>
            /// Decodes the frame for logging, skipping the leading STX and the trailing checksum
            /// byte. ETX stays in the string. Any failure while building the frame gives "".
            /// </summary>
            public string ToString() {
                try {
                    byte[] arr = ToSend();
                    // Index 1 with length minus 2 drops exactly one byte at each end. For a
                    // 10-byte frame, bytes 1 through 8 are decoded.
                    return PayTermEcrComm.encoding.GetString(arr, 1, arr.Length - 2);
                } catch (Exception) {

                }
                return "";
            }

            /// <summary>
            /// Serializes mixed values by runtime type. Data entries use their own ToData bytes, a
            /// bool becomes '1' or '0', and a decimal is written with '.' as its decimal mark. Each
            /// element of an int array becomes one byte, a byte is copied, and anything else is
            /// written as encoded ToString text. Null arguments are skipped.
            /// </summary>
            public static List<byte> ToByte(params object[] args) {
                List<byte> result = new List<byte>();
                foreach (object item in args) {
                    if (item != null) {
                        Type t = item.GetType();
                        if (t == typeof(PayTermEcrComm.Data)) {
                            result.AddRange((item as PayTermEcrComm.Data).ToData());
                        } else if (t == typeof(bool)) {
                            result.Add((bool)item ? (byte)'1' : (byte)'0');
                        } else if (t == typeof(decimal) || t == typeof(decimal?)) {
                            // A culture that prints 12,50 still produces "12.50" on the wire.
                            result.AddRange(PayTermEcrComm.encoding.GetBytes(item.ToString().Replace(",", ".")));
                        } else if (t == typeof(int[])) {
                            result.AddRange(((int[])item).Select(x => (byte)x));
                        } else if (t == typeof(byte)) {
                            result.Add((byte)item);
                        } else {
                            result.AddRange(PayTermEcrComm.encoding.GetBytes(item.ToString()));
                        }
                    }
                }
                return result;
            }
            #endregion
        }


        /// <summary>
        /// Reset to 0 at the start of every payment and pre-incremented on each read of PacketID.
        /// </summary>
        private int packetID = 0;

        private PayTermEcrComm commPort;

        private ConfigPayTermEcrv2 config;



        /// <summary>
        /// SerialPort and Comm are two names for the same commPort field.
        /// </summary>
        internal PayTermEcrComm SerialPort {
            get { return commPort; }
            set { commPort = value; }
        }

        internal PayTermEcrComm Comm {
            get { return commPort; }
            set { commPort = value; }
        }


        public ConfigPayTermEcrv2 Config {
            get { return config; }
            set { config = value; }
        }

        /// <summary>
        /// Reading or writing this property throws when no comm object exists. Setting it opens or
        /// closes the connection.
        /// </summary>
        public bool PortOpen {
            get {
                if (this.Comm == null) {
                    throw new MessageException(PayResources.PayTermEcrNoSerialPortObject);
                }
                return this.Comm.IsOpen;
            }
            set {
                if (this.Comm == null) {
                    throw new MessageException(PayResources.PayTermEcrNoSerialPortObject);
                }
                if (value) {
                    this.Comm.Open();
                } else {
                    this.Comm.Close();
                }
            }
        }

        private InfoDevice infoDevice = null;

        /// <summary>
        /// Validates the mode, connects, checks readiness with ENQ, normalizes the task id and
        /// sends the payment frame. It then waits up to MaxWaitTransact seconds for a final reply
        /// and maps it into payData. Failures become a local decline on payData, and they are
        /// rethrown only when payData's ErrorType is Error or more severe.
        /// </summary>
        public PayData PayExecute(PayData payData) {
            bool doPrintMerchant = false;
            DeviceStatus status;
            string msg;
            int taskId;
            PacketTB5 receivePacket;
            PacketTB5 finalPacket = null;
            try {
                // Reservation and status queries are rejected before any connection is opened.
                if (payData.PayMode == PayMode.Reserve) {
                    throw new MessageException(PayResources.PayTermReservationNotSupported, TraceEventType.Error);
                }
                if (payData.PayMode == PayMode.State) {
                    throw new MessageException(Galviren.Devices.PayTerm.Properties.PayResources.PayTermStateNotSupported, TraceEventType.Error);
                }
                Connect();
                // Restarts the packet counter, so the first read of PacketID in this payment
                // returns 1.
                PacketID = 0;
                // The terminal must answer ENQ with ACK before a payment frame is sent. NAK or ESC
                // stops here with a warning.
                status = LowGetDeviceStatus();
                if (!status.Ok) {
                    throw new MessageException(string.Format("{0} - {1}", status.Info1, status.Code), TraceEventType.Warning);
                }
                ShowProgressMethod(10);
                msg = "";
                // A missing or zero task id is replaced by the local time as "MMddhhmmss", for
                // example "0315093045".
                if (payData.taskid.IsNullOrEmpty() || payData.taskid.ToInt().GetValueOrDefault() == 0) {
                    payData.taskid = DateTime.Now.ToString("MMddhhmmss");
                }
                // The id is cut to its last 9 characters, so "0315093045" becomes "315093045",
                // which keeps it within 9 characters.
                if (payData.taskid.Length > 9) {
                    payData.taskid = payData.taskid.Substring(payData.taskid.Length - 9, 9);
                }
                taskId = payData.taskid.ToInt().GetValueOrDefault();
                if (payData.PayMode == PayMode.State) {
                    return LowGetTransactionStatusFromDevice(payData);
                } else {
                    receivePacket = null;
                    finalPacket = null;
                    printMessages.Clear();
                    // The send waits for ACK and retries once on NAK or ESC, so this line throws
                    // if the terminal stays busy.
                    LowSendPayData(payData, taskId);
                    DateTime timeout = DateTime.Now.AddSeconds(Config.MaxWaitTransact);
                    // Each continue jumps to the deadline check, so empty reads and timeouts keep
                    // polling until MaxWaitTransact seconds have passed.
                    do {
                        try {
                            msg = Comm.ReceiveData(5000);
                            if (msg.IsNullOrEmpty()) {
                                continue;
                            }
                            if (IsDebug) {
                                OnLogDevice(string.Format(PayResources.PayTermEcrDebugReceived, "pay", msg), TraceEventType.Verbose);
                            }
                            // The reply is parsed with the command that was sent. A packet that
                            // fails to parse still ends the loop, because its default DeclineLocal
                            // result is not an error code.
                            receivePacket = new PacketTB5(msg, LowGetCommandTB5(payData.PayMode));
                            if (receivePacket.IsError) {
                                throw new MessageException(string.Format("{0} - {1}", receivePacket.ResponseMessage, receivePacket.ResponseCode), TraceEventType.Warning);
                            }
                        } catch (Exception ex) {
                            // Exceptions that IsTimeOut recognizes only mean nothing arrived yet,
                            // so polling goes on.
                            if (PayTermEcrComm.IsTimeOut(ex)) {
                                continue;
                            }
                            // A terminal error reply is rethrown as is, keeping its message and
                            // code. Any other failure is logged with the raw text and turned into
                            // a "state unknown, retry" error.
                            if (receivePacket?.IsError == true) {
                                throw;
                            }
                            OnLogDevice(string.Format(PayResources.PayTermEcrTxtUnknowPacket, msg), TraceEventType.Warning);
                            if (receivePacket != null) {
                                OnLogDevice(string.Format(PayResources.PayTermEcrTxtUnknowPacket, receivePacket?.ToString()), TraceEventType.Error);
                            }
                            throw new MessageException(PayResources.PayTermEcrUnknowStateTryRetry, ex?.InnerException ?? ex, true);
                        }
                        if (IsDebug) {
                            OnLogDevice(string.Format(PayResources.PayTermEcrDebugReceived, receivePacket.Command, receivePacket.ToString()), TraceEventType.Verbose);
                        }
                        // The first reply that is not an error is taken as the final result.
                        if (!receivePacket.IsError) {
                            finalPacket = receivePacket;
                            break;
                        }
                        Thread.Sleep(20);
                    } while (timeout > DateTime.Now);
                    if (finalPacket != null) {
                        PacketTB5 payTran = finalPacket;
                        // Only five result values are accepted as a final answer. Any other value
                        // is logged and reported as an unknown answer.
                        if (!ToolsLocal.InList((int)payTran.PayResult, new int[] { (int)PayResult.Approved, (int)PayResult.Decline, (int)PayResult.MismatchApproved, (int)PayResult.PartiallyApproved, (int)PayResult.DeclineLocal })) {
                            OnLogDevice(string.Format(PayResources.PayTermEcrTxtUnknowPacket, payTran.ToString()), TraceEventType.Error);
                            throw new MessageException(PayResources.PayTermEcrUnknowAnswer);
                        }
                        // On a bank decline, the customer receipt is printed even when customer
                        // printing is not set to Device.
                        doPrintMerchant = (payTran.PayResult == PayResult.Decline);
                        LowFillPayDataFromPacket(payTran, payData);
                        ShowProgressMethod(90);
                        OnLogDevice(PayResources.PayTermPaymentExecuted + " " + payData.ToString(), TraceEventType.Information);
                    } else {
                        throw new MessageException(PayResources.PayTermEcrUnknowStateTryRetry, TraceEventType.Error);
                    }
                    OnLogDevice(" " + payData.ToString(), TraceEventType.Information);
                }

            } catch (MessageException ex) {
                // The failure is recorded on payData first, so callers that get the object back,
                // rather than an exception, still see a local decline.
                payData.odpoved = PayResult.DeclineLocal;
                // An Information error type is raised to Error, so the check below rethrows it.
                // Only a previously set Warning or Verbose type lets the method return normally.
                if (payData.ErrorType == TraceEventType.Information) {
                    payData.ErrorType = TraceEventType.Error;
                }
                // Keeps any error number already set, otherwise uses 500.
                payData.ErrorNo = payData.ErrorNo.GetValueOrDefault(500);
                payData.ErrorMessage = ex.Message.IsNullOrEmpty() ? PayResources.PayTermEcrUnknowStateDevice : ex.Message;
                // TraceEventType orders Critical below Error, so both Critical and Error rethrow,
                // while Warning and lower-severity types fall through to return payData.
                if (payData.ErrorType <= TraceEventType.Error) {
                    throw;
                }
            } finally {
                // Runs on success and on a rethrow: the connection closes first, then queued
                // merchant and customer receipts are printed.
                Disconnect();
                ShowProgressMethod(0);
                PrintMessagesMerchant();
                PrintMessagesCustomer(doPrintMerchant);
            }

            // Reached only when no exception escapes, so rethrown failures are not passed to
            // LogStat.
            GlobalGalviren.LogStat(payData);

            return payData;
        }

        private PayData LowGetTransactionStatusFromDevice(PayData payData) {
            // Returns null when the terminal's last transaction has a different id, and that null
            // is reported as task not found with error 600.
            PacketTB5 payTran = LowGetResultLastTask(payData.taskid);
            if (payTran != null) {
                LowFillPayDataFromPacket(payTran, payData);
            } else {
                payData.odpoved = PayResult.DeclineLocal;
                payData.ErrorNo = 600;
                payData.ErrorType = TraceEventType.Warning;
                payData.ErrorMessage = PayResources.PayTermTaskNotFound;
            }
            return payData;
        }

        /// <summary>
        /// Copies result, time, ids, auth code and reference from the reply. Card details are
        /// copied only for an approved non-cashback reply. For anything not approved, ErrorNo is
        /// set to the numeric result value and the error text is built from the reply.
        /// </summary>
        private void LowFillPayDataFromPacket(PacketTB5 payTran, PayData payData) {
            payData.odpoved = payTran.PayResult;
            payData.dat_vykonane = payTran.PayDateTime;
            payData.uid = payTran.PayTransactionID;
            payData.terminal = payTran.PayTerminalID;
            payData.autorizacny_kod = payTran.PayAuthCode;
            // An empty reference in the reply leaves the caller's own reference in place.
            if (!payTran.PayVariableSymbol.IsNullOrEmpty()) {
                payData.referencia = payTran.PayVariableSymbol;
            }
            if (payData.odpoved == PayResult.Approved && payTran.Command != CommandTB5.SALE_CASHBACK) {
                payData.pin = payTran.PayPIN;
                payData.karta_cislo = payTran.PayCardNo;
                payData.karta_exp = "";
                payData.karta_znacka = payTran.PayCardBrand + ", " + payTran.PayCardType + ", " + payTran.PayCardInterface;
                // A signature flag the caller already set is kept, and only an unset flag is taken
                // from the terminal.
                if (!payData.podpis_kontrola.HasValue) {
                    payData.podpis_kontrola = payTran.PaySign;
                }
            }
            // Receipt texts are queued or appended before the error fields are set, so they are
            // printed even for declines.
            LowPacketInfoDataRetrieved(payTran, payData);
            if (payData.odpoved != PayResult.Approved) {
                payData.ErrorType = TraceEventType.Error;
                payData.ErrorNo = (int)payData.odpoved;
                // A bank decline prefers the response message. Other failures prefer the display
                // text, and each falls back to a resource text.
                if (payData.odpoved == PayResult.Decline) {
                    payData.ErrorMessage = string.IsNullOrWhiteSpace(payTran.ResponseMessage) ? Galviren.Devices.PayTerm.Properties.PayResources.PayTermEcrDeclineAutorizeCenter : payTran.ResponseMessage;
                } else {
                    payData.ErrorMessage = string.IsNullOrWhiteSpace(payTran.DisplayMessage) ? Galviren.Devices.PayTerm.Properties.PayResources.PayTermEcrUnknowStateDevice : payTran.DisplayMessage;
                }
                // For example, code 1005 appends " <code label> 1005" to the message.
                if (payTran.ResponseCode > 0) {
                    payData.ErrorMessage += " " + PayResources.PayTermEcrTxtCode + " " + payTran.ResponseCode.ToString();
                }
            } else {
                // An approved payment that needs a signature check becomes warning 100, unless an
                // error is already recorded.
                if (payData.podpis_kontrola.GetValueOrDefault() && payData.ErrorType != TraceEventType.Error) {
                    payData.ErrorType = TraceEventType.Warning;
                    payData.ErrorNo = 100;
                    payData.ErrorMessage = Galviren.Devices.PayTerm.Properties.PayResources.PayTermEcrSignRequiredBank;
                }
            }

        }

        /// <summary>
        /// Logs the display text and routes the receipts. The customer text is queued under "C" for
        /// device printing, or appended to payData.text in Send mode. The merchant text is queued
        /// under "M" only when merchant printing is on.
        /// </summary>
        private void LowPacketInfoDataRetrieved(PacketTB5 ans, PayData payData = null) {
            OnLogDevice(string.Format(PayResources.PayTermEcrTxtMessage, ans.Command, ans.DisplayMessage), TraceEventType.Information);
            if (!string.IsNullOrEmpty(ans.PrintMessage)) {
                OnLogDevice(string.Format(PayResources.PayTermEcrTxtPrint, "u", ans.PrintMessage), TraceEventType.Information);
                if (!string.IsNullOrEmpty(ans.PrintMessage)) {
                    // A null payData, as passed by the link test, always queues the customer text,
                    // whatever the print mode.
                    if (Config.PrintCustomer == PtcPrintCustomer.Device || payData == null) {
                        printMessages.AddData("C", Regex.Unescape(ans.PrintMessage));
                    } else if (payData != null && Config.PrintCustomer == PtcPrintCustomer.Send) {
                        // Control characters 0x1B and 0x1C at the end are cut off, along with
                        // surrounding whitespace, before the text is appended.
                        payData.text += Regex.Unescape(ans.PrintMessage).TrimEnd((char)0x1B, (char)0x1C).Trim();
                    }
                }
            }
            if (!ans.PrintMerchantMessage.IsNullOrEmpty() && Config.PrintMerchant) {
                printMessages.AddData("M", Regex.Unescape(ans.PrintMerchantMessage));
            }
        }


        public void InitDriver() {

        }


        /// <summary>
        /// Only Debit, Refund and Cancel map to a command. Reserve, State and any other mode throw.
        /// </summary>
        private PayTermEcrv5Driver.CommandTB5 LowGetCommandTB5(PayMode payMode) {
            switch (payMode) {
                case PayMode.Debit:
                    return PayTermEcrv5Driver.CommandTB5.SALE;
                case PayMode.Refund:
                    return PayTermEcrv5Driver.CommandTB5.REFUND;
                case PayMode.Cancel:
                    return PayTermEcrv5Driver.CommandTB5.CANCELLATION;
                case PayMode.Reserve:
                    throw new MessageException(PayResources.PayTermEcrReservationNotSupportedByDevice, TraceEventType.Error);
                case PayMode.State:
                    throw new MessageException(PayResources.PayTermStateNotSupported, TraceEventType.Error);
            }
            throw new MessageException(PayResources.PayTermEcrUnknowPayMode, TraceEventType.Error);
        }

        /// <summary>
        /// Builds the payment frame: amount in cents under the empty key, a fixed currency code,
        /// the task id and an optional reference. Cancel also carries the auth code. Printing flags
        /// are added unless customer printing is None.
        /// </summary>
        private void LowSendPayData(PayData payData, int taskId) {
            PayTermEcrComm.ListData data = new PayTermEcrComm.ListData();
            // The cast truncates, so a sum of 12.345 sends 1234.
            data.AddData("", (int)(payData.suma * 100)); //castka transakce
            data.AddData("i", 978); //kod meny
            data.AddData("I", taskId); //Transaction ID 	an9
            if (!string.IsNullOrEmpty(payData.referencia)) {
                // References longer than 20 characters are cut to their first 20. Shorter ones are
                // trimmed of surrounding spaces.
                data.AddData("s", payData.referencia.Length > 20 ? payData.referencia.Substring(0, 20) : payData.referencia.Trim()); //variabilní symbol
            }
            PayTermEcrv5Driver.CommandTB5 command = LowGetCommandTB5(payData.PayMode);
            switch (payData.PayMode) {
                case PayMode.Cancel:
                    if (!string.IsNullOrEmpty(payData.autorizacny_kod)) {
                        data.AddData("A", payData.autorizacny_kod);
                    }
                    // Cancel adds its auth code and then shares the Debit and Refund path that
                    // sets printing flags and sends.
                    goto case PayMode.Debit;
                case PayMode.Debit:
                case PayMode.Refund:
                    if (Config.PrintCustomer != PtcPrintCustomer.None) {
                        data.AddData("w", 1);
                        data.AddData("x", 0);//ekrcek nejde pocitadlo
                    }
                    LowSendPacket(command, data);
                    break;
                case PayMode.Reserve:
                    throw new MessageException(PayResources.PayTermEcrReservationNotSupportedByDevice);
                default:
                    throw new MessageException(PayResources.PayTermEcrUnknowPayMode);
            }

        }

        /// <summary>
        /// Built on first call and cached, so later changes to Config do not show in the returned
        /// info.
        /// </summary>
        public InfoDevice GetDeviceInfo() {
            return infoDevice ?? (infoDevice = new InfoDevice(VersionDll.GetMyDllVersion(), string.Format("TID:{0}", Config.TerminalID), string.Format("{0}", Config.BankCommType), Config.CommunicationType.ToString()));
        }

        /// <summary>
        /// Starts true, so the first TestDevice call runs the bank link test when CheckLine is
        /// above 0.
        /// </summary>
        private bool fullTest = true;
        private DateTime lastFullTest = DateTime.Now;

        /// <summary>
        /// Always checks terminal readiness with ENQ. The bank link test runs when situation is 1,
        /// or when CheckLine hours have passed since the last full test, and only if CheckLine is
        /// above 0. With CheckLine 2 and a last test three hours ago, a full test runs.
        /// </summary>
        public bool TestDevice(int situation = 0) {
            Connect();
            try {
                if (situation == 1 || lastFullTest.AddHours(Config.CheckLine) < DateTime.Now) {
                    fullTest = true;
                }
                DeviceStatus status = LowGetDeviceStatus();
                if (!status.Ok) {
                    throw new MessageException(string.Format("{0} - {1}", status.Info1, status.Code), TraceEventType.Warning);
                }
                if (fullTest && Config.CheckLine > 0) {
                    PayLinkTest();
                }
                // The timestamp moves only when a full test was due, so the CheckLine interval
                // counts from the last full test.
                if (fullTest) {
                    lastFullTest = DateTime.Now;
                }
                fullTest = false;

                return true;
            } catch (Exception) {
                throw;
            } finally {
                Disconnect();
            }
        }

        private int? lastSessionID = null;

        /// <summary>
        /// Each read advances the id. The first read seeds it from the current time, and after 9999
        /// it wraps to 1.
        /// </summary>
        private int SessionID {
            get {
                if (!lastSessionID.HasValue) {
                    lastSessionID = (int)(DateTime.Now.GetSeconds() * 0.115);
                } else {
                    lastSessionID++;
                }
                if (lastSessionID > 9999) {
                    lastSessionID = 1;
                }
                return lastSessionID.GetValueOrDefault();
            }
            set {
                lastSessionID = value;
            }
        }

        /// <summary>
        /// Pre-increment: after PacketID = 0, the next read returns 1, then 2.
        /// </summary>
        private int PacketID {
            get {
                packetID += 1;
                return packetID;
            }
            set {
                packetID = value;
            }
        }


        /// <summary>
        /// Sends the frame and reads one reply byte. ACK returns, while NAK or ESC waits 1 second
        /// and resends once. After two refused attempts the terminal is reported busy, and any
        /// other byte throws at once. With nowaitAck the method returns after the first send
        /// without reading.
        /// </summary>
        private void LowSendPacket(CommandTB5 command, PayTermEcrComm.ListData data, bool nowaitAck = false) {
            PacketTB5 packet = new PacketTB5(command, data);

            int sendCnt = 1;

            do {
                Comm.SendData(packet.ToSend());
                if (nowaitAck) {
                    return;
                }
                int backCode = Comm.ReadByte();
                switch (backCode) {
                    case ACK: //6
                        return;
                    case ESC:
                    case NAK: //21
                        break;
                    // An unexpected byte is not retried, because it may mean the link is out of
                    // step.
                    default:
                        if (IsDebug) {
                            OnLogDevice(string.Format(PayResources.PayTermEcrUnknowAnswerDevice, backCode.ToString("X")), TraceEventType.Error);
                        }
                        throw new MessageException(PayResources.PayTermEcrUnknowAnswerDevice2);
                }
                if (IsDebug) {
                    OnLogDevice(string.Format(PayResources.PayTermEcrBusyDeviceRetry, sendCnt), TraceEventType.Warning);
                }
                System.Threading.Thread.Sleep(1000);
                sendCnt++;
            } while (sendCnt <= 2);
            throw new MessageException(PayResources.PayTermEcrDeviceBusyState);
        }

        /// <summary>
        /// Asks the terminal for a previous result by amount and task id, then waits for one reply
        /// packet with a 15000 timeout argument.
        /// </summary>
        private PacketTB5 LowGetResultTask(decimal amount, string taskID) {
            PayTermEcrComm.ListData data = new PayTermEcrComm.ListData();
            data.AddData("", amount); //castka transakce
            data.AddData("I", taskID);
            LowSendPacket(CommandTB5.PREV_RESULT, data);
            return Comm.ReceivePacketTB5(15000);
        }

        /// <summary>
        /// Requests the terminal's transaction data. The packet is returned only when its
        /// transaction id equals taskID, so a different last transaction gives null.
        /// </summary>
        private PacketTB5 LowGetResultLastTask(string taskID) {
            PayTermEcrComm.ListData data = new PayTermEcrComm.ListData();
            data.AddData("M", 0);
            LowSendPacket(CommandTB5.TRAN_DATA, data);
            PacketTB5 prm = Comm.ReceivePacketTB5(15000);
            if (prm != null) {
                if (prm.PayTransactionID != taskID) {
                    return null;
                }
            }
            return prm;
        }

        /// <summary>
        /// Sends a handshake and waits up to 90 seconds for its reply. Returns true only for an
        /// Approved reply; a decline or error throws with the reply's message and code, and timing
        /// out throws as well. Connect and Disconnect wrap the work, and queued merchant receipts
        /// are printed afterwards.
        /// </summary>
        public bool PayLinkTest() {
            printMessages.Clear();
            Connect();
            try {
                // Each test uses a fresh session id, and the task id is "T" plus that number, for
                // example "T42".
                int sessionID = SessionID;
                string taskID = "T" + sessionID.ToString();

                LowBeginSession(sessionID);
                try {
                    LowHandshakeCheck(sessionID, taskID);

                    string msg;

                    PacketTB5 receivePacket = null;
                    PacketTB5 finalPacket = null;

                    DateTime timeout = DateTime.Now.AddMinutes(1).AddSeconds(30);
                    do {
                        try {
                            msg = Comm.ReceiveData(5000);
                            if (msg.IsNullOrEmpty()) {
                                continue;
                            }
                            if (IsDebug) {
                                OnLogDevice(string.Format(PayResources.PayTermEcrDebugReceived, "pay", msg), TraceEventType.Verbose);
                            }
                            // Every parsed reply is labelled HANDSHAKE. A reply that cannot be
                            // parsed keeps SALE, but its default DeclineLocal result ends the loop
                            // through the branch below.
                            receivePacket = new PacketTB5(msg, CommandTB5.HANDSHAKE);
                            // A local decline here usually means no bank connection. When the
                            // terminal gives no text, or just "Error", a formatted no-connection
                            // message is stored under "m".
                            if (receivePacket.PayResult == PayResult.DeclineLocal) {
                                string txt = receivePacket.Data.GetDataValue<string>("m");
                                if (string.IsNullOrEmpty(txt) || txt.Equals("Error")) {
                                    receivePacket.Data.AddData("m", string.Format(PayResources.PayTermEcrNoBankConnection, receivePacket.ResponseCode));
                                }
                                finalPacket = receivePacket;
                                if (IsDebug) {
                                    OnLogDevice(string.Format(PayResources.PayTermEcrDebugReceived, receivePacket?.Command, receivePacket?.ToString()), TraceEventType.Verbose);
                                }
                                break;
                            }
                            if (receivePacket.IsError) {
                                throw new MessageException(string.Format("{0} - {1}", receivePacket.ResponseMessage, receivePacket.ResponseCode), TraceEventType.Warning);
                            }
                        } catch (Exception ex) {
                            if (PayTermEcrComm.IsTimeOut(ex)) {
                                continue;
                            }
                            // A terminal error reply is rethrown unchanged. Other failures become
                            // a "state unknown, retry" error that wraps the inner exception.
                            if (receivePacket?.IsError == true) {
                                if (IsDebug) {
                                    OnLogDevice(string.Format(PayResources.PayTermEcrDebugReceived, receivePacket?.Command, receivePacket?.ToString()), TraceEventType.Verbose);
                                }
                                throw;
                            }
                            throw new MessageException(PayResources.PayTermEcrUnknowStateTryRetry, ex?.InnerException ?? ex, true);
                        }
                        if (IsDebug) {
                            OnLogDevice(string.Format(PayResources.PayTermEcrDebugReceived, receivePacket.Command, receivePacket.ToString()), TraceEventType.Verbose);
                        }
                        // A handshake reply ends the wait, and its receipt texts are queued with a
                        // null PayData, so the customer text goes to the device queue.
                        if (receivePacket.Command == CommandTB5.HANDSHAKE) {
                            LowPacketInfoDataRetrieved(receivePacket, null);
                            finalPacket = receivePacket;
                            break;
                        }
                        Thread.Sleep(20);
                    } while (timeout > DateTime.Now);

                    if (finalPacket != null) {
                        if (finalPacket != null && finalPacket.PayResult == PayResult.Approved) {
                            return true;
                        }
                        throw new MessageException(string.Format("{0} - {1}", finalPacket.ResponseMessage, finalPacket.ResponseCode), TraceEventType.Error);
                    }
                    // With no final packet, an expired deadline gives the "no answer" text and any
                    // other exit gives the "unknown state" text.
                    if (timeout <= DateTime.Now) {
                        throw new MessageException(Galviren.Devices.PayTerm.Properties.PayResources.PayTermEcrTestLinkUnknowAnsewr, TraceEventType.Error);
                    }
                    throw new MessageException(Galviren.Devices.PayTerm.Properties.PayResources.PayTermEcrTestLinkUnknowState, TraceEventType.Error);
                } finally {
                    // The inner finally closes the session before the outer one disconnects,
                    // keeping that order even when an exception is thrown.
                    LowEndSession(sessionID);
                }
            } finally {
                Disconnect();
                PrintMessagesMerchant();
            }
        }

        private void LowLineCheck(int sessionID, string taskID) {
            PayTermEcrComm.ListData data = new PayTermEcrComm.ListData();
            data.AddData("I", "T" + sessionID.ToString());
            LowSendPacket(CommandTB5.HANDSHAKE, data);
        }


        /// <summary>
        /// Turns formatting on and sets the print counter to 0 before sending the handshake.
        /// </summary>
        private void LowHandshakeCheck(int sessionID, string taskID) {
            PayTermEcrComm.ListData data = new PayTermEcrComm.ListData();
            data.AddData("w", 1); //format //zapne formatovanie
            data.AddData("x", 0);//pocitadlo printu //format duplikat
            LowSendPacket(CommandTB5.HANDSHAKE, data);
        }

        private void LowBeginSession(int sessionID) {
        }

        private void LowEndSession(int sessionID) {
        }

        /// <summary>
        /// Runs totals or subtotals. The merchant receipt is printed after disconnecting, and
        /// whether it printed is stored in ReportPrinted.
        /// </summary>
        public DayReportInfo PayDayReport(bool onlySubtotal) {
            DayReportInfo result = null;
            printMessages.Clear();
            Connect();
            try {
                result = LowDoReportSumary(onlySubtotal);
            } finally {
                Disconnect();
                // Called even when the report failed, so any queued merchant text is still
                // flushed. The result fields are set only if a report was produced.
                bool doPrintMerchant = PrintMessagesMerchant();
                if (result != null) {
                    result.PrintDateTime = DateTime.Now;
                    result.ReportPrinted = doPrintMerchant;
                }
            }
            return result;
        }

        #region Messages to device

        /// <summary>
        /// Receipt queue shared by all operations. "C" holds customer text and "M" holds merchant
        /// text. It is cleared at the start of each operation and emptied as entries are printed.
        /// </summary>
        PayTermEcrComm.ListData printMessages = new PayTermEcrComm.ListData();

        /// <summary>
        /// Returns true only when merchant printing is on, printer codes are set, and at least one
        /// bill was sent for "M".
        /// </summary>
        private bool PrintMessagesMerchant() {
            if (printMessages?.Count == 0) {
                return false;
            }
            if (!Config.PrintMerchant) {
                return false;
            }
            if (Config.PrintMerchant && !string.IsNullOrEmpty(Config.PrintMerchantCodes) && PrintMessageToDevice("M", Config.PrintMerchantCodes)) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Customer text prints in Device mode, or whenever doPrint is set, as for a bank decline.
        /// Print mode None blocks printing either way.
        /// </summary>
        private bool PrintMessagesCustomer(bool doPrint = false) {
            if (printMessages?.Count == 0) {
                return false;
            }
            if (Config.PrintCustomer == PtcPrintCustomer.None) {
                return false;
            }
            if (((Config.PrintCustomer == PtcPrintCustomer.Device) || doPrint) && !string.IsNullOrEmpty(Config.PrintCustomerCodes) && PrintMessageToDevice("C", Config.PrintCustomerCodes)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns the queued entry into bills and sends each one to the devices named by
        /// deviceCodes. The entry is removed whether or not anything was sent, so it is not printed
        /// twice. Exceptions are handled here, and the method then returns whatever result had been
        /// reached.
        /// </summary>
        private bool PrintMessageToDevice(string id, string deviceCodes) {
            bool result = false;
            try {
                PayTermEcrComm.Data msgData = printMessages.GetData(id);
                if (!string.IsNullOrEmpty((string)msgData?.Value)) {
                    List<Bill> docs = TransformMessageToBill((string)msgData?.Value);
                    if (docs?.Count > 0) {
                        foreach (var doc in docs) {
                            // Each bill is sent separately, and result becomes true after the
                            // first one is passed to the external device call.
                            GlobalGalviren.DoOnExternalDevice((c) => c.SendBill(doc), deviceCodes);
                            result = true;
                        }
                    }
                }
                printMessages.Remove(msgData);
            } catch (Exception ex) {
                GlobalGalviren.HandleException(ex, true, PayResources.PayTermPrintError, id, deviceCodes);
            }
            return result;
        }


        /// <summary>
        /// Splits the text into bills at each literal "\e" and into rows at each literal "\n". Row
        /// markers "\h", "\b" and "\c" set double height, bold and centering and are then removed.
        /// For example "A\nB\eC" gives two bills, one with rows A and B and one with row C.
        /// </summary>
        private List<Bill> TransformMessageToBill(string messages) {
            List<Bill> docs = new List<Bill>();
            // The two-character marker is first replaced by char 3, so Split can cut on a single
            // character. Empty pieces, as after a trailing "\e", are skipped.
            foreach (string billStr in messages.Replace("\\e", ((char)3).ToString()).Split((char)3)) {
                if (string.IsNullOrEmpty(billStr)) {
                    continue;
                }
                string[] rows = billStr.Replace("\\n", ((char)16).ToString()).Split((char)16);
                if (rows.Length == 0) {
                    continue;
                }
                var doc = new Bill();
                doc.IsCopy = false;
                doc.AutoOpenDrawer = false;
                doc.BillCutMode = BillCutMode.Cut;
                doc.TotalInfo = new TotalDesc(false, null, "", "", new FontAttribute(), null, null);
                doc.Guid = Guid.NewGuid().ToString();
                doc.NonFiscal = true;
                // Each row becomes one non-fiscal bill item carrying its own font flags. The bill
                // is cut at the end, opens no drawer, and gets a new Guid.
                foreach (string item in rows) {
                    BillItem billItem = new BillItem();
                    FontAttribute fa = new FontAttribute();
                    fa.DoubleHeight = item.IndexOf("\\h") >= 0;
                    fa.Bold = item.IndexOf("\\b") >= 0;
                    billItem.NameCenter = item.IndexOf("\\c") > 0;
                    string itemName = item.Replace("\\b", string.Empty).Replace("\\h", string.Empty).Replace("\\c", string.Empty);
                    billItem.Name = itemName;
                    billItem.FontAtt = fa;
                    doc.BillItems.Add(billItem);
                }
                docs.Add(doc);
            }
            return docs;
        }

        /// <summary>
        /// Gives plain text for the report: format markers are removed, and both line and bill
        /// breaks become CRLF.
        /// </summary>
        private string ClearTextFromMessage(string msg) {
            return msg.Replace("\\b", string.Empty).Replace("\\h", string.Empty).Replace("\\c", string.Empty).Replace("\\n", "\r\n").Replace("\\e", "\r\n");
        }
        #endregion

        /// <summary>
        /// Sends TOTALS or SUBTOTALS and waits up to MaxWaitTransact seconds for a reply parsed
        /// with the same command. That reply fills the report; timing out throws "state unknown,
        /// retry".
        /// </summary>
        private DayReportInfo LowDoReportSumary(bool subTotal = false) {
            DayReportInfo result = new DayReportInfo() { ReportPrinted = false, ReportInfoType = TraceEventType.Information, RerortInfoText = "", ReportNo = 0 };

            PayTermEcrComm.ListData data = new PayTermEcrComm.ListData();

            data.AddData("w", 1); // 1-zapnut formatovanie alebo bez zmeny
            data.AddData("x", Config.PrintMerchant ? 0 : 1); //nevytlači ak vypnuté

            CommandTB5 packetType = subTotal ? CommandTB5.SUBTOTALS : CommandTB5.TOTALS;
            LowSendPacket(packetType, data);

            string msg;
            PacketTB5 receivePacket = null;
            PacketTB5 finalPacket = null;

            DateTime timeout = DateTime.Now.AddSeconds(Config.MaxWaitTransact);
            do {
                try {
                    msg = Comm.ReceiveData(5000);
                    if (msg.IsNullOrEmpty()) {
                        continue;
                    }
                    receivePacket = new PacketTB5(msg, packetType);
                    if (receivePacket.IsError) {
                        throw new MessageException(string.Format("{0} - {1}", receivePacket.ResponseMessage, receivePacket.ResponseCode), TraceEventType.Warning);
                    }
                } catch (Exception ex) {
                    if (PayTermEcrComm.IsTimeOut(ex)) {
                        continue;
                    }
                    if (receivePacket?.IsError == true) {
                        throw;
                    }
                    throw new MessageException(PayResources.PayTermEcrUnknowStateTryRetry, ex?.InnerException ?? ex, true);
                }
                // Parsed replies carry the sent command, so this matches the first parsed reply. A
                // reply that cannot be parsed keeps SALE and the loop keeps waiting.
                if (receivePacket.Command == packetType) {
                    finalPacket = receivePacket;
                    break;
                }
                Thread.Sleep(20);
            } while (timeout > DateTime.Now);

            if (finalPacket != null) {
                FillReportFromPacket(result, finalPacket);
            } else {
                throw new MessageException(PayResources.PayTermEcrUnknowStateTryRetry, TraceEventType.Error);
            }
            return result;
        }

        /// <summary>
        /// A nonzero response code, or a PayResult other than 0, marks the report as an error with
        /// the terminal's message. Otherwise it stores the merchant text as plain text and parses
        /// per-card totals.
        /// </summary>
        private void FillReportFromPacket(DayReportInfo report, PacketTB5 retVal) {
            report.ClosedDay = retVal.PayDateTime;
            if (retVal.ResponseCode > 0 || retVal.PayResult != 0) {
                report.ReportInfoType = TraceEventType.Error;
                report.RerortInfoText = retVal.ResponseMessage;
                return;
            }
            report.RerortInfoText = "";
            string txtDetails = retVal.PrintMerchantMessage;
            if (!string.IsNullOrEmpty(txtDetails)) {
                report.RerortInfoText = ClearTextFromMessage(txtDetails);
            }
            // Totals come from field "n", and field "h" is used when "n" is empty.
            var rows = retVal.Data.GetData("n");
            if (string.IsNullOrEmpty((string)rows?.Value)) {
                rows = retVal.Data.GetData("h");
            }
            if (!string.IsNullOrEmpty((string)rows?.Value)) {
                // Line format is "name:count,amount,count,amount", with amounts in cents.
                // "VISA:3,1500,1,200" adds an income item of 3 for 15.00 and an outgoing item of 1
                // for 2.00.
                string[] lines = ((string)rows.Value).Split(';');
                if (lines.Length > 0) {
                    foreach (string line in lines) {
                        if (line.IsNullOrEmpty()) {
                            continue;
                        }
                        // The name is the text before the first ':' and the values are everything
                        // after it.
                        string name = line.Substring(0, line.IndexOf(':'));
                        string vals = line.Substring(line.IndexOf(':') + 1);
                        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(vals)) {
                            continue;
                        }
                        if (report.Items == null) {
                            report.Items = new List<DayReportItem>();
                        }
                        string[] valsa = vals.Split(',');
                        int cnt = valsa[0].ToInt(0).GetValueOrDefault();
                        // Integer cents are divided by 100 as decimal, so 1500 becomes 15.00.
                        decimal amn = (decimal)valsa[1].ToInt(0).GetValueOrDefault() / 100;
                        report.Items.Add(new DayReportItem() { RecordID = name, Name = name, Count = cnt, Amount = amn, InCome = true });
                        cnt = valsa[2].ToInt(0).GetValueOrDefault();
                        amn = (decimal)valsa[3].ToInt(0).GetValueOrDefault() / 100;
                        report.Items.Add(new DayReportItem() { RecordID = name, Name = name, Count = cnt, Amount = amn, InCome = false });
                    }
                }
            }
        }

        /// <summary>
        /// Sends ENQ and reads one byte, retrying while the answer is NAK or ESC. It gives up after
        /// the fourth attempt or after 15 seconds. An ESC waits about 4.9 seconds before the next
        /// try, against 0.5 seconds for NAK.
        /// </summary>
        private DeviceStatus LowGetDeviceStatus() {
            DateTime timeOut = DateTime.Now.AddSeconds(15);
            int backCode = 0;
            int repeatTest = 0;
            do {
                try {
                    repeatTest++;
                    Comm.SendByte(0x05);
                    backCode = Comm.ReadByte();
                } catch (Exception) {
                    if (IsDebug) {
                        OnLogDevice(PayResources.PayTermEcrDebugRetry500, TraceEventType.Error);
                    }
                }
                // Any other answer, such as ACK, ends the loop at once.
                if (!ToolsLocal.InList(backCode, new int[] { NAK, ESC }) || repeatTest > 3) {
                    break;
                }
                System.Threading.Thread.Sleep(500);
                if (backCode == ESC) {
                    System.Threading.Thread.Sleep(4400);
                }
            } while (timeOut > DateTime.Now);

            if (backCode == 0) {
                throw new MessageException(PayResources.PayTermEcrCheckDeviceConfig);
            }

            // ACK gives an empty info text. NAK and ESC get not-ready and busy texts, and any
            // other byte gets the unknown-answer text.
            DeviceStatus result = new DeviceStatus {
                Code = backCode,
                Info1 = backCode == ACK ? "" : Galviren.Devices.PayTerm.Properties.PayResources.PayTermEcrUnknowAnswerDevice2
            };
            if (result.Code == NAK) {
                result.Info1 = PayResources.PayTermEcrDeviceNotReadyState;
            }
            if (result.Code == ESC) {
                result.Info1 = PayResources.PayTermEcrDeviceBusyState;
            }
            return result;
        }

        [ComVisible(false)]
        private class DeviceStatus {
            public int Code { get; set; }
            /// <summary>
            /// Only ACK counts as ready.
            /// </summary>
            public bool Ok { get { return Code == ACK; } }
            public string Info1 { get; set; }
        }

        private const byte NAK = 21; //0x15
        private const byte ESC = 27; //0x1B
        private const byte STX = 0x02;
        private const byte ETX = 0x03;
        private const byte ACK = 0x06;
        private const byte ENQ = 0x05;
        private const byte EOT = 0x04;

        /// <summary>
        /// A null config is replaced by a new ConfigPayTermEcr. Only a ConfigPayTermEcrv2 is stored
        /// in Config. The comm object is created from Config with UTF-8, and its logging goes
        /// through OnLogDevice.
        /// </summary>
        public PayTermEcrv5Driver(IConfigDevice config) {
            if (config == null) {
                config = new ConfigPayTermEcr();
            }
            if (config is ConfigPayTermEcrv2) {
                this.config = config as ConfigPayTermEcrv2;
            }
            Comm = new PayTermEcrComm(Config, Encoding.UTF8);
            Comm.LogAction = OnLogDevice;
        }

        #region IDevice members

        public event ShowProgressEventHandler ShowProgress;
        public event DeviceState4.ChangeStateHandler ChangeState;

        #endregion

        #region Utils methods

        /// <summary>
        /// The null-conditional calls make connecting and disconnecting do nothing when no comm
        /// object exists.
        /// </summary>
        private void Connect() {
            Comm?.Open();
        }

        private void Disconnect() {
            Comm?.Close();
        }

        /// <summary>
        /// Compares the comm object's port number with the port named in the event.
        /// </summary>
        public bool CheckPortIdentity(PortChangeEventArgs e) {
            return Comm.SerialPortNumber == e.COMPortNo;
        }

        #region Show/hide method

        /// <summary>
        /// Progress goes 10 after the readiness check, 90 after a successful result, and 0 when the
        /// operation ends.
        /// </summary>
        private void ShowProgressMethod(int progress) {
            if (ShowProgress != null) {
                ShowProgress(progress);
            }
        }
        #endregion
        #endregion

        #region Equals
        /// <summary>
        /// Disposing closes the connection if a comm object exists.
        /// </summary>
        public void Dispose() {
            // Ak sa tento objekt znici (IDISPOSABLE), musime zavrit prip. otvoreny port
            if (Comm != null) {
                Comm.Close(false);
            }
        }
        #endregion
    }
}
