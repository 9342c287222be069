/*
 * Drives a card payment terminal over a byte protocol. Each operation first polls the terminal
 * with ENQ until it answers, then sends a request packet whose fields are separated by the FS
 * byte, waits for an ACK, and parses the FS-separated reply into a PayData. PayExecute calls
 * LowGetDeviceStatus, then LowSendPayData, then (after an approved payment) LowGetPrintText, in
 * that order, all through the shared Comm object. TestDevice runs only the status poll. PayExecute
 * and TestDevice both close the port in a finally block, and PayExecute reports progress through
 * the ShowProgress event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Tools;
using Galviren.Classes.Device;
using static Galviren.DeviceState4;

namespace Galviren.Classes.Device.PayTermEcr
{
    [ComVisible(false), System.Runtime.InteropServices.GuidAttribute("DCB554CF-0493-4B45-8638-E61C9721FEE1")]
    public class PayTermEcrDriver : IOutputDriver, ITerminal
    {
        /// <summary>
        /// Result of one status poll: Code holds the last byte read from the terminal, and Info1
        /// holds a readable explanation when Code is not ACK.
        /// </summary>
        [ComVisible(false)]
        private class DeviceStatus
        {
            public Int32 Code { get; set; }
            public Boolean Ok { get { return Code == ACK; } }
            public String Info1 { get; set; }
        }

        /// <summary>
        /// ASCII control bytes of the protocol. FS is 28, which is why replies are split on
        /// (Char)28.
        /// </summary>
        private const Byte NAK = 0x15;
        private const Byte ACK = 0x06;
        private const Byte ENQ = 0x05;
        private const Byte FS = 0x1C;

        private PayTermEcrComm commPort;
        private ConfigPayTermEcr config;

        /// <summary>
        /// Returns payData filled in from the reply. A declined payment does not throw; odpoved and
        /// the Error fields carry the result. Failures raised as MessageException become
        /// DeclineLocal with error defaults and are rethrown, so the caller gets both the exception
        /// and the already updated payData object.
        /// </summary>
        public PayData PayExecute(PayData payData)
        {
            try
            {
                Connect();

                var status = LowGetDeviceStatus();
                // Anything but ACK aborts before a request is sent. For example, a NAK gives the
                // not-ready text followed by " - 21".
                if (!status.Ok) throw new MessageException(String.Format("{0} - {1}", status.Info1, status.Code), TraceEventType.Warning);

                ShowProgressMethod(10);

                if (String.IsNullOrEmpty(payData.uid)) payData.uid = DateTime.Now.ToString("001");

                LowSendPayData(payData);

                if (Config.BankCommType== BankCommType.ViaGalviren) //(pre servis cez Modem azure), queueManager na servisnom PC
                    Thread.Sleep(1500);
                String data = Comm.ReceiveData(648000);
                ShowProgressMethod(70);

                // An empty reply ends the payment as DeclineLocal through the catch below.
                if (String.IsNullOrEmpty(data)) throw new MessageException("Platobný terminál neposlal žiadne údaje. Skontrolujte jeho funkčnosť.") { ShowBallon = true };

                // The first piece is the numeric result code. Every following piece starts with
                // one letter naming the field, followed by its value, e.g. "A123456" is an A field
                // with value "123456".
                var dataArr = data.Split(new Char[] { (Char)28 });

                // At least the result code and one field are required.
                if (dataArr.Length < 2) throw new MessageException("Platbný terminál poslal neznáme údaje.");


                // The first piece must parse to one of the three known PayResult values. A
                // non-number gives -1 and fails the check.
                var odpoved = GlobalGalviren.ToInt(dataArr.FirstOrDefault(), -1);
                if (!GlobalGalviren.InList(odpoved.Value, (Int32)PayResult.OK, (Int32)PayResult.Decline, (Int32)PayResult.DeclineLocal))
                    throw new MessageException("Platbný terminál poslal neznámu odpoveď.");

                payData.odpoved = (PayResult)odpoved.Value;
                payData.dat_vykonane = DateTime.Now;

                //R=Text ERROR-u na platobnom terminali, L=Text ERROR-u na pokladnici
                //T= Banka: CARD DECLINED
                string err = "";
                string err1 = "";
                string bankError = "";
                // The result-code piece is visited too, but it matches no case when it starts with
                // a digit.
                foreach (var dataPiece in dataArr)
                {
                    var dataType = dataPiece.FirstOrDefault();
                    // An empty piece, such as from two FS bytes in a row, gives an empty value
                    // and is skipped.
                    var v = dataPiece.Length > 0 ? dataPiece.Substring(1) : "";
                    if (string.IsNullOrEmpty(v)) continue;
                    switch (dataType)
                    {
                        case 'Y':
                            break;
                        case 'I':
                            payData.uid = v;
                            break;
                        case 'C':
                            // Card data arrive as number=expiry, so "1234=5678" splits at the
                            // first '='. An '=' at position 0, or no '=' at all, keeps the whole
                            // value as the card number.
                            var slashIndex = v.IndexOf('=');
                            if (slashIndex > 0)
                            {
                                payData.karta_cislo = v.Substring(0, slashIndex);
                                payData.karta_exp = v.Substring(slashIndex + 1);
                            }
                            else
                            {
                                payData.karta_cislo = v;
                            }
                            break;
                        case 'D':
                            payData.terminal = v;
                            break;
                        case 'A':
                            payData.autorizacny_kod = v;
                            break;
                        case 'P':
                            // One P value sets both flags: 'Y' marks PIN entry, 'S' marks a
                            // signature check, and anything else clears both.
                            payData.pin = v.FirstOrDefault() == 'Y';
                            payData.podpis_kontrola = v.FirstOrDefault() == 'S';
                            break;
                        case 'B':
                            payData.karta_znacka = v;
                            break;
                        case 'R':
                            err1 = v;
                            break;
                        case 'L':
                            err = v;
                            break;
                        case 'T':
                            bankError = v;
                            break;
                        default:
                            break;
                    }
                }

                ShowProgressMethod(90);

                // Decline and DeclineLocal do not throw; they return with ErrorNo set to the enum
                // value. Decline uses the bank text (T) and DeclineLocal the register text (L),
                // each with a fallback. A terminal code from R is appended, e.g. "CARD DECLINED
                // Kód: 05".
                if (payData.odpoved != PayResult.OK)
                {
                    payData.ErrorType = TraceEventType.Error;
                    payData.ErrorNo = (Int32)payData.odpoved;
                    if (payData.odpoved == PayResult.Decline)
                    {
                        payData.ErrorMessage = String.IsNullOrWhiteSpace(bankError) ? "Zamietnuté v autorizačnej centrále. Důvod je neznámy." : bankError;
                    }
                    else
                    {
                        payData.ErrorMessage = String.IsNullOrWhiteSpace(err) ? "Platobný terminál má neznámy problém. Skontrolujte stav platobného teminálu." : err;
                    }

                    if (!String.IsNullOrWhiteSpace(err1)) payData.ErrorMessage += " Kód: " + err1;
                }
                else
                {
                    #region String text = LowGetPrintText('c');
                    // Reading the customer text is optional and best effort. Any exception is only
                    // logged, so an approved payment stays approved.
                    if (Config.ReadCustomerText)
                    {
                        try
                        {
                            var text = LowGetPrintText('c');
                            if (!String.IsNullOrWhiteSpace(text))
                            {
                                payData.text = text;
                            }
                        }

                        catch (Exception ex)
                        {
                            GlobalGalviren.ServerManager.LogAction(ex.ToString());
                        }
                    }
                    #endregion

                    // A signature payment is returned as OK but with warning code 100, so the
                    // operator checks the signature.
                    if (payData.podpis_kontrola == true)
                    {
                        payData.ErrorType = TraceEventType.Warning;
                        payData.ErrorNo = 100;
                        payData.ErrorMessage = "Banka: Nechajte si podpísať kópiu potvrdenia a skontrolujte podpis!";
                    }
                }

                GlobalGalviren.ServerManager.LogAction("Vykonanie platby: " + payData.ToString());
            }
            catch (MessageException ex)
            {
                // Reached for MessageExceptions from the status poll, the send step or the reply
                // checks. An Information type is raised to Error while a Warning is kept, ErrorNo
                // keeps any earlier value or else becomes 500, and an empty message gets a generic
                // text.
                payData.odpoved = PayResult.DeclineLocal;
                if (payData.ErrorType == TraceEventType.Information) payData.ErrorType = TraceEventType.Error;
                payData.ErrorNo = payData.ErrorNo ?? 500;
                payData.ErrorMessage = String.IsNullOrEmpty(ex.Message) ? $"Neznámy problém pri komunikácii s platobným terminálom." : ex.Message;
                throw;
            }
            finally
            {
                // Runs on success and failure alike, closing the port and resetting progress to 0.
                Disconnect();
                ShowProgressMethod(0);
            }
            return payData;
        }

        /// <summary>
        /// Collects print text of the given type in chunks. Each request returns p fields, which
        /// are appended, and an N field. An N value starting with 'Y' triggers another request; any
        /// other value, or no N field at all, ends the loop.
        /// </summary>
        private String LowGetPrintText(Char type)
        {
            String text = "";
            Boolean isConfirmNext = false;
            do
            {
                Comm.SendPacket("P", FS, "v", type);
                String data = Comm.ReceiveData(1000);
                // Defaults to stop, so only an N field with 'Y' asks for the next chunk.
                isConfirmNext = false;

                var dataArr = data.Split(new Char[] { (Char)28 });
                if (dataArr.Length > 0)
                {
                    foreach (var dataPiece in dataArr)
                    {
                        var dataType = dataPiece.FirstOrDefault();
                        var value = dataPiece.Length > 0 ? dataPiece.Substring(1) : "";
                        if (string.IsNullOrEmpty(value)) continue;

                        switch (dataType)
                        {
                            case 'N':
                                isConfirmNext = value.FirstOrDefault() == 'Y';
                                break;
                            case 'p':
                                text += value;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            while (isConfirmNext);

            return text;

        }

        public void InitDriver()
        {

        }

        private void LowSendPayData(PayData payData)
        {
            var toSend = new List<Object>();


            switch (payData.PayMode)
            {
                case PayMode.Debit:

                    toSend.Add("S");
                    // The cast truncates toward zero: 12.50 becomes 1250 and 12.345 becomes 1234.
                    toSend.Add((Int32)(payData.suma * 100));


                    if (!string.IsNullOrEmpty(payData.uid))
                        if (payData.uid.Length <= 3 && GlobalGalviren.ToInt(payData.uid, -1) > 0)
                        {
                            toSend.Add(FS);
                            toSend.Add("I");
                            toSend.Add(payData.uid);
                        }

                    if (!string.IsNullOrEmpty(payData.karta_cislo))
                        if (payData.karta_cislo.Length <= 41)
                        {
                            toSend.Add(FS);
                            toSend.Add("C");
                            toSend.Add(payData.karta_cislo);
                        }

                    if (!string.IsNullOrEmpty(payData.referencia))
                        if (payData.referencia.Length <= 10 && GlobalGalviren.ToInt(payData.referencia, -1) > 0)
                        {
                            toSend.Add(FS);
                            toSend.Add("s");
                            toSend.Add(payData.referencia);
                        }


                    break;

                case PayMode.Refund:

                    // Refund and Cancel send the same R request with only the amount, so the
                    // packet itself does not distinguish them.
                    toSend.Add("R");
                    toSend.Add((Int32)(payData.suma * 100));
                    break;

                case PayMode.Cancel:

                    toSend.Add("R");
                    toSend.Add((Int32)(payData.suma * 100));

                    break;

                case PayMode.Reserve:
                    throw new MessageException("Platobný terminál nepodporuje rezerváciu sumy na karte.");

                default:
                    throw new MessageException("Platbný terminál nepodporuje neznámy príkaz platby.");
            }

            if (toSend.Count > 0)
            {
                Comm.SendPacket(toSend.ToArray());
                // Any byte other than ACK, including NAK, counts as a failed hand-over.
                var isAck = Comm.ReadByte();
                if (isAck != ACK) throw new MessageException("Platobný terminál nesprávne prijal údaje.");
            }
            else
            {
                throw new MessageException("Nesprávne zadané údaje pre vykonanie príkazu.");
            }
        }

        /// <summary>
        /// Returns true only when the terminal answers ACK. Every other outcome throws, and the
        /// port is closed either way.
        /// </summary>
        public Boolean TestDevice(Int32 situation = 0)
        {
            Connect();
            try
            {
                var status = LowGetDeviceStatus();
                if (!status.Ok) throw new MessageException(String.Format("{0} - {1}", status.Info1, status.Code), TraceEventType.Warning);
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


        /// <summary>
        /// Polls with ENQ until the reply is not NAK, four attempts have been made, or 15 seconds
        /// pass, waiting 500 ms between tries. Only NAK causes a retry. A read that throws leaves
        /// isOk at its previous value, so a failure on the first attempt leaves 0, ends the loop at
        /// once and raises the no-response error. After a NAK, a later failed read keeps NAK and
        /// retries.
        /// </summary>
        private DeviceStatus LowGetDeviceStatus()
        {
            var timeout = DateTime.Now.AddSeconds(15); //ak server neodpovedá 15s
            Int32 isOk = 0;
            Int32 count = 0;
            do
            {
                try
                {
                    count++;
                    Comm.SendData(ENQ);
                    isOk = Comm.ReadByte();

                }
                catch (Exception)
                {
                    if (GlobalGalviren.IsDebugMode) GlobalGalviren.ServerManager.LogAction("Za 4s skúsi opäť spojenie.");                       
                }
                if (!GlobalGalviren.InList(isOk, NAK) || count > 3) break;
                Thread.Sleep(500);
            }
            while (timeout > DateTime.Now);


            if (isOk == 0) throw new MessageException("Zariadenia neodpovedalo. Skontrolujte či je zapnuté prípadne jeho nastavenie. (IP, Port...)");
            // Any non-zero byte becomes the status. ACK gives an empty Info1, NAK the not-ready
            // text, and any other byte the unknown-reply text.
            var status = new DeviceStatus() { Code = isOk, Info1 = isOk != ACK ? "Neznáma odpoveď zo zariadenia" : "" };
            if (status.Code == NAK) status.Info1 = "Zariadenie nie je pripravené na komunikáciu, skontrolujte jeho stav.";
            return status;
        }



        /// <summary>
        /// Both properties read and write the same commPort field, so setting one replaces the
        /// connection seen through the other.
        /// </summary>
        internal PayTermEcrComm SerialPort { get { return commPort; } set { commPort = value; } }
        internal PayTermEcrComm Comm { get { return commPort; } set { commPort = value; } }
        public ConfigPayTermEcr Config { get { return config; } set { config = value; } }
        /// <summary>
        /// Setting true opens the port and false closes it; both directions require a Comm object.
        /// </summary>
        public Boolean PortOpen
        {
            get
            {
                if (Comm == null) throw new MessageException("Nie je inicializovaný ovladač pre sériový port.");
                return Comm.IsOpen;
            }
            set
            {
                if (Comm == null) throw new MessageException("Nie je inicializovaný ovladač pre sériový port.");
                if (value)
                    Comm.Open();
                else
                    Comm.Close();
            }
        }

        public void Dispose()
        {
            // Does nothing when no Comm exists.
            if (Comm != null) Comm.Close(false);
        }

        /// <summary>
        /// Only the PAY operation is accepted, whatever the config holds.
        /// </summary>
        public static Boolean IsPossible(Classes.ProcessingData.Operation operation, ConfigPayTermEcr config)
        {
            if (operation == Classes.ProcessingData.Operation.PAY) return true;
            return false;
        }

        #region ITerminal

        public event ShowProgressEventHandler ShowProgress;
        public event ChangeStateHandler ChangeState;

        #endregion
        /// <summary>
        /// A null config is replaced by a default one before Comm is built from it, so Comm exists
        /// after construction.
        /// </summary>
        public PayTermEcrDriver(ConfigPayTermEcr config)
        {
            if (config == null) config = new ConfigPayTermEcr();
            this.config = config;
            Comm = new PayTermEcrComm(Config);
        }

        private void Connect()
        {
        }

        private void Disconnect()
        {
            Comm.Close();
        }

        /// <summary>
        /// Matches a port-change event to this driver by comparing COM port numbers.
        /// </summary>
        public Boolean CheckPortIdentity(PortChangeEventArgs e)
        {
            return Comm.SerialPortNumber == e.COMPortNo;
        }
        /// <summary>
        /// Raises ShowProgress only when a handler is attached. PayExecute reports 10, 70 and 90,
        /// then 0 at the end.
        /// </summary>
        private void ShowProgressMethod(Int32 progress)
        {
            if (ShowProgress != null) ShowProgress(progress);
        }
    }
}
