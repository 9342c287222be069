/*
 * Builds and sends command packets for the Euro cash registers, and turns the replies into
 * collections of PLU, department, DPH, unit, quick-key, journal and system-flag data. Nearly every
 * operation first passes its command to EuroComm.CashOptions.CanCommand. It then fills a List<int>
 * payload and hands a clsComm.Packet to EuroComm.SendCommand, SendCommandsSafe or ReadData. Text
 * is converted one character at a time between .NET strings and the register's code table through
 * GetCashInt, GetCashText, GetCashString and GetCashChar. The DPH table, the system flag and the
 * unit names are read on first use and cached in fields; DPH lookups by percentage or by index tie
 * the sale, send and read methods to that cache. The Euro2000M helpers skip packets: they write
 * raw bytes with an XOR checksum and wait for a one-byte acknowledgement.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Galviren.Models.Devices;
using Tools;

namespace Galviren.Devices.Euro
{
    /// <summary>
    /// Posielac paketov
    /// </summary>
    [ComVisible(false)]
    public class clsPacket
    {
        /// <summary>
        /// Used by every method in the class; both constructors fill it and the EuroComm property
        /// can replace it. The cached values in the fields below are not cleared when it is
        /// replaced.
        /// </summary>
        internal clsComm euroComm;

        /// <summary>
        /// Caches of values read from the register, each null until first use. DPHCollection
        /// rereads its cache while it holds fewer than 4 entries. SystemFlag and UnitItems reread
        /// only when their field is null, so assigning null through their setters forces a fresh
        /// read.
        /// </summary>
        private DPHCollection dphCollection = null;
        private SystemFlag systemFlag = null;
        private string[] unitItems = null;

        /// <summary>
        /// Vytvori inštanciu triedy
        /// </summary>
        public clsPacket()
        {
            // Communication object with its own defaults; Config, CheckDateTime and
            // CheckDateTimeTolerance all forward to it.
            this.EuroComm = new clsComm();
        }

        /// <summary>
        /// Vytvori inštanciu triedy
        /// </summary>
        public clsPacket(ConfigRegElcom config)
        {
            // The configuration is handed to clsComm, and the Config and date-check properties
            // here read and write it there.
            this.EuroComm = new clsComm(config);
        }

        /// <summary>
        /// Komunikačná inštancia
        /// </summary>
        public clsComm EuroComm { get { return this.euroComm; } set { this.euroComm = value; } }

        /// <summary>
        /// Typ pokladne
        /// </summary>
        internal CashType CashType { get { return this.EuroComm.CashType; } set { this.EuroComm.CashType = value; } }

        #region Collections
        /// <summary>
        /// Kolekcia DPH
        /// </summary>
        public DPHCollection DPHCollection(int decimalsShowPrice)
        {
            // The cached table is reused while it has at least 4 rates; null or a shorter table
            // triggers a read. decimalsShowPrice only matters on that read, so a later call with
            // other decimals still gets the table parsed with the earlier value.
            if (this.dphCollection == null || this.dphCollection.Count < 4)
            {
                this.dphCollection = this.ReadDPH(decimalsShowPrice);
            }
            return this.dphCollection;
        }

        /// <summary>
        /// Systemový príznak (Q0) - načíta a uloží z pokladne
        /// </summary>
        public SystemFlag SystemFlag
        {
            get
            {
                // The first read goes through the setter, so the safe-mode and clock checks below
                // also run on it.
                if (this.systemFlag == null)
                    SystemFlag = this.ReadSystemFlag();
                return this.systemFlag;
            }
            set
            {
                // Null only clears the cache and skips the checks, so the next get reads the flag
                // from the register again.
                if (value == null)
                {
                    systemFlag = null;
                    return;
                }

                // Stored before the checks, so if one of them throws the flag stays cached and
                // later gets return it without repeating the checks.
                this.systemFlag = value;

                // The safe-mode check runs only when ControlSafeMode is on and the flag reports a
                // non-zero SafeMode.
                if (this.EuroComm.ControlSafeMode && value.SafeMode != 0)
                    throw new MessageException("Automatická kontrola úsporného režimu zistila, že pokladňa má zapnutý úsporný režim. Ak používate pokladňu na on-line predaj, odporúčame Vám úsporný režim vypnúť.\nAk toto hlásenie nechcete zobrazovať, vypnite kontrolu v Nastavenia->Euro pokladňa->Sys.príznaky.");

                // Clock check: the absolute difference between PC time and register time, in
                // minutes, must not exceed CheckDateTimeTolerance. With a tolerance of 5, a
                // register 4.5 minutes behind passes and one 6 minutes ahead throws, and the
                // message shows both times.
                if (this.CheckDateTime)
                {
                    if (Math.Abs((DateTime.Now - systemFlag.Date).TotalMinutes) > CheckDateTimeTolerance)
                        throw new MessageException(string.Format("Na zariadení je nastavený nesprávny čas. Aktuálny čas je: {0}, čas na zariadení je: {1}.", DateTime.Now.ToString("dd.MM.yyy HH:mm:ss"), systemFlag.Date.ToString("dd.MM.yyy HH:mm:ss")));
                }
            }
        }

        /// <summary>
        /// Jednotlivé jednotky
        /// </summary>
        public string[] UnitItems
        {
            get
            {
                // Unit names are read once through ReadUnitItems and reused by every SalePLU call;
                // assigning null forces a reread.
                if (this.unitItems == null)
                    UnitItems = this.ReadUnitItems();
                return this.unitItems;
            }
            set
            {
                this.unitItems = value;
            }
        }
        #endregion Collections

        #region Properties
        /// <summary>
        /// Nastavenia strediska
        /// </summary>
        public ConfigRegElcom Config { get { return this.EuroComm.Config; } set { this.EuroComm.Config = value; } }

        /// <summary>
        /// Času na pokladni sa kontroluje
        /// </summary>
        public bool CheckDateTime { get { return this.Config.CheckDateTime; } set { this.Config.CheckDateTime = value; } }

        /// <summary>
        /// O koľko minút po alebo pred sa smie čas na pokladni líšiť.
        /// </summary>
        public int CheckDateTimeTolerance { get { return this.Config.CheckDateTimeTolerance; } set { this.Config.CheckDateTimeTolerance = value; } }
        #endregion Properties

        /// <summary>
        /// Odošle komad o posledej platbe
        /// </summary>
        /// <param name="paymentMode">Spôsob platby (pokladňa vyhodnocuje index, nie hodnotu enumu)</param>
        /// <param name="price">Cena celkom</param>
        /// <param name="currencyCommand"></param>
        /// <param name="creditCardNo"></param>
        /// <param name="showDecimalsPrice"></param>
        internal void SendPaid(MediumOfPayment paymentMode, decimal price, CurrencyCommand currencyCommand, string creditCardNo, int showDecimalsPrice)
        {
            // All on-line sale packets share the OnLine command. The permission check comes before
            // the early returns, so even a call that sends nothing still needs the command to be
            // allowed.
            this.EuroComm.CashOptions.CanCommand(Commnad.OnLine);

            // Without a payment mode, or without a currency command, nothing is sent.
            if (paymentMode == MediumOfPayment.None)
                return;

            if (currencyCommand == CurrencyCommand.None)
                return;

            // The price is scaled to whole minor units: 12.34 with showDecimalsPrice 2 gives 1234,
            // and any extra decimals are removed by clsComm.Round.
            price = clsComm.Round(price * (decimal)Math.Pow(10, showDecimalsPrice), 0);

            // clsComm.GetByte splits the integer price into the four values that open the payload.
            clsComm.GetByte((double)(int)price, out int priceLowi, out int priceHigh, out int priceLowe, out int priceIntMant);

            // Payload layout: four price values, a payment code (1 bank transaction, 2 credit
            // card, 0 otherwise), the currency command, 19 text positions for the card number,
            // then zeros up to the on-line length and the closing marker 5. The numbers in the
            // comments are the positions these entries take in the packet.
            var data = new List<int>
            {
                /*19*/priceLowi,
                /*20*/priceHigh,
                /*21*/priceLowe,
                /*22*/priceIntMant,
                /*23*/(paymentMode == MediumOfPayment.BankTransaction || paymentMode == MediumOfPayment.BankTransaction) ? 1 : ((paymentMode == MediumOfPayment.CreditCard || paymentMode == MediumOfPayment.CreditCard) ? 2 : 0),
                /*24*/(int)currencyCommand
            };

            // The card number always takes 19 positions: shorter numbers are padded with zeros,
            // longer ones are cut, and null is sent as empty.
            data.AddRange(GetCashText(creditCardNo ?? "", 19));

            // 6 + 19 = 25 entries are filled at this point. Padding up to the on-line length puts
            // marker 5 at index length, so the payload has length + 1 entries. With LengthName 20
            // the length is 33: 8 zeros follow and the payload has 34 entries. The length must be
            // at least 25, because a negative array size throws.
            var length = this.GetLengthOnlinePacket();

            data.AddRange(new int[length - 25]);
            data.Add(5);

            clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, data, this.EuroComm.CashType, Commnad.OnLine);
            this.EuroComm.SendCommand(packet);
        }

        /// <summary>
        /// Odosle koniec
        /// </summary>
        internal void SendEndOnLineComm()
        {
            // Same layout as the other on-line control packets: length zeros followed by a marker.
            // The marker here is 4; SendEndSale uses 3 and SendPaid uses 5.
            this.EuroComm.CashOptions.CanCommand(Commnad.OnLine);
            var length = this.GetLengthOnlinePacket();
            var data = new List<int>();
            data.AddRange(new int[length]);
            data.Add(4);

            clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, data, this.EuroComm.CashType, Commnad.OnLine);
            this.EuroComm.SendCommand(packet);
        }

        /// <summary>
        /// Odosle koniec predaja
        /// </summary>
        internal void SendEndSale()
        {
            // Marker 3 after length zeros; only this last entry differs from SendEndOnLineComm.
            this.EuroComm.CashOptions.CanCommand(Commnad.OnLine);
            var length = this.GetLengthOnlinePacket();
            var data = new List<int>();
            data.AddRange(new int[length]);
            data.Add(3);

            clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, data, this.EuroComm.CashType, Commnad.OnLine);
            this.EuroComm.SendCommand(packet);
        }

        /// <summary>
        /// Poslat predanú PLU pod definovaným názvom
        /// </summary>
        internal void SalePLU(string name, string unitStr, int dptIndex, decimal dphValue, decimal unitPrice, decimal quantity, int pluNo, int dispDecimalsPrice, int amountDecimalsQuantity, CommandType cmdType, bool returnableContainer)
        {
            // The unit is sent as the 1-based position of unitStr among the register's unit names,
            // and stays 1 when no name matches.
            this.EuroComm.CashOptions.CanCommand(Commnad.OnLine);

            int unitIndex = 1;
            // Blank or whitespace-only units become empty, so they match the first empty unit
            // slot, since ReadUnitItems trims every slot.
            if (string.IsNullOrEmpty(unitStr) || string.IsNullOrEmpty(unitStr.Trim()))
            {
                unitStr = "";
            }

            // Reading UnitItems here may trigger ReadUnitItems on the first sale. Example: with
            // units "ks", "kg", … and unitStr "kg", unitIndex becomes 2.
            for (int i = 0; i < UnitItems.Length; i++)
            {
                if (UnitItems[i] == unitStr)
                {
                    unitIndex = i + 1;
                    break;
                }
            }

            // Only the magnitude of the quantity is sent; the sign is dropped here.
            quantity = Math.Abs(quantity);

            // Item record: name, unit byte, department, DPH index, price word, quantity word, two
            // PLU-number bytes, command type.
            var data = new List<int>();
            // The name always takes exactly CashOptions.LengthName positions.
            data.AddRange(GetCashText(name, this.EuroComm.CashOptions.LengthName));
            // Returnable containers set the 0x80 bit on the unit index, so unit 2 becomes 0x82
            // (130).
            data.Add(unitIndex + (returnableContainer ? 0x80 : 0));
            data.Add(dptIndex);

            // The register receives the DphIndex of the matching rate from the cached table, not
            // the percentage itself.
            var dph = this.DPHCollection(dispDecimalsPrice).GetDPH(dphValue);

            data.Add(dph.DphIndex);
            // Both scaled values are range-checked before rounding, with the item name in the
            // message. Example: unit price 1.25 with 2 decimals becomes 125, and quantity 0.5 with
            // 3 decimals becomes 500.
            clsComm.CheckIntRange(unitPrice * (decimal)Math.Pow(10, dispDecimalsPrice), string.Format("Cena položky '{0}'.", name));
            clsComm.CheckIntRange(quantity * (decimal)Math.Pow(10, amountDecimalsQuantity), string.Format("Množstvo položky '{0}'.", name));
            var unitPriceD = unitPrice * (decimal)Math.Pow(10, dispDecimalsPrice);
            var quantityD = quantity * (decimal)Math.Pow(10, amountDecimalsQuantity);

            unitPrice = clsComm.Round(unitPriceD, 0);
            quantity = clsComm.Round(quantityD, 0);
            // Price and then quantity are written as words by clsComm.GetWord after being rounded
            // to whole numbers.
            data.AddRange(clsComm.GetWord(unitPrice));
            data.AddRange(clsComm.GetWord(quantity));

            int pluNoI, pluNoM, pluNoH, pluNoX;
            // Only the first two values from GetByte go into the payload; pluNoH and pluNoX are
            // not sent.
            clsComm.GetByte(pluNo, out pluNoI, out pluNoM, out pluNoH, out pluNoX);

            data.Add(pluNoI);
            data.Add(pluNoM);
            // The command type closes the item record.
            data.Add((int)cmdType);

            clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, data, this.EuroComm.CashType, Commnad.OnLine);
            this.EuroComm.SendCommand(packet);
        }

        /// <summary>
        /// Poslat položku účtenky
        /// </summary>
        public void SaleInvoice(string name, decimal price, decimal quantity, int dispDecimalsPrice, int amountDecimalsQuantity)
        {
            // Receipt text lines are also sent with the OnLine command.
            this.EuroComm.CashOptions.CanCommand(Commnad.OnLine);

            // The range check uses the scaled price before it is rounded.
            clsComm.CheckIntRange(price * (decimal)Math.Pow(10, dispDecimalsPrice), string.Format("Cena položky '{0}'.", name));

            var data = new List<int>();

            data.Add(quantity < decimal.Zero ? 1 : 0);//Default 1 - znamena: ostava default stupe 0 -znamena zruseny text typu:Bez mena, stornoslev., priepocet
            // Price 9.99 with 2 decimals becomes 999. The quantity only decides the first byte;
            // its amount is never sent.
            price = clsComm.Round(price * (decimal)Math.Pow(10, dispDecimalsPrice), 0);
            data.AddRange(clsComm.GetWord(price));
            // The text gets LineLength - 1 positions.
            data.AddRange(GetCashText(name, this.EuroComm.CashOptions.LineLength - 1));
            // The zero padding is sized from what data already holds, so marker 14 always lands at
            // index OnlinePacketLength - 1, however many entries GetWord produced.
            data.AddRange(new int[this.EuroComm.CashOptions.OnlinePacketLength - data.Count - 1]);
            data.Add(14);

            clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, data, this.EuroComm.CashType, Commnad.OnLine);
            this.EuroComm.SendCommand(packet);
        }

        /// <summary>
        /// Predaj na pokladnici Euro2000M
        /// </summary>
        /// <param name="name"></param>
        /// <param name="quantity"></param>
        /// <param name="price"></param>
        /// <param name="dpt"></param>
        /// <param name="dphValue"></param>
        /// <param name="decimalsPrice"></param>
        /// <param name="cmdType"></param>
        private void Euro2000MSale(string name, decimal quantity, decimal price, int dpt, decimal dphValue, int decimalsPrice, CommandType cmdType)
        {
            // Euro2000M items are written straight to the port as raw bytes with an XOR checksum.
            // The whole frame is resent, up to 3 times, while the register answers with anything
            // other than 0xAA.
            int actionCounter = 0;
            // The price is scaled but not rounded. The quantity carries 4 implied decimals, so 1.5
            // becomes 15000, and its sign is dropped.
            price = price * (decimal)Math.Pow(10, decimalsPrice);
            quantity = Math.Abs(quantity) * 10000;
            // Every command type except SalePLU is treated as a returnable container, which sends
            // flag 2 instead of 1.
            var returnableContainer = cmdType != CommandType.SalePLU;

            while (actionCounter < 3)
            {
                actionCounter++;
                // The department code is 0x60 plus the department number, so 3 gives 0x63. 0x18 is
                // sent as the rate byte every time, and dphValue is not used.
                int dptCode = 0x60 + dpt;
                int hodnotaSadzby = 0x18;

                var data = new List<int>();
                // The name is padded with spaces to 14 characters and takes exactly 14 positions.
                data.AddRange(GetCashText(name.PadRight(14, ' '), 14));
                data.Add(dptCode);
                data.Add(hodnotaSadzby);
                // The price uses high-to-low word order while the quantity uses GetWord. The two
                // bytes after the quantity word carry its fifth and sixth bytes counting from the
                // lowest; for 15000 both are 0.
                data.AddRange(clsComm.GetWordHigToLow(price));
                data.AddRange(clsComm.GetWord(quantity));
                data.Add((int)((quantity / 256 / 256 / 256 / 256) % 256));
                data.Add((int)((quantity / 256 / 256 / 256 / 256 / 256) % 256));

                data.Add(returnableContainer ? 2 : 1);//vratny obal
                // The checksum is the XOR of all preceding entries and is appended last. Each
                // attempt rebuilds the list and recomputes it.
                int suma = 0;
                foreach (int item in data)
                {
                    suma = (suma) ^ item;
                }

                data.Add(suma);

                // If the register stays silent, Euro2000MReadBool throws and ends the retries at
                // once; only a reply other than 0xAA leads to another attempt.
                this.EuroComm.WriteToPort(data);

                if (Euro2000MReadBool())
                    return;
            }

            // Reached after three rejected frames.
            throw new MessageException("Nepodarilo sa poslať položku '" + name + "'. Pokladňa položku neprijala.");
        }

        /// <summary>
        /// Ukončenie dokladu na pokladnici Euro2000M
        /// </summary>
        private void Euro2000MEndSale()
        {
            // End-of-receipt frame: 26 zeros followed by 3 and 3, 28 bytes in all, retried the
            // same way as Euro2000MSale.
            int actionCounter = 0;
            while (actionCounter < 3)
            {
                actionCounter++;
                List<int> data = new List<int>(new int[26]);

                data.Add(3);
                data.Add(3);

                this.EuroComm.WriteToPort(data);

                if (Euro2000MReadBool())
                    return;
            }

            throw new MessageException("Nepodarilo sa ukončiť doklad. Pokladňa ukončenie dokladu neprijala. Pokúste sa ukončiť doklad ručne.");
        }

        /// <summary>
        /// Precita bool hodnotu z pokladnice Euro2000M
        /// </summary>
        /// <returns></returns>
        private bool Euro2000MReadBool()
        {
            // Reads one byte: 0xAA means accepted and any other byte means rejected. Only read
            // timeouts are retried, up to three times, and after that it throws. Each wait lasts
            // as long as the serial port's own read timeout.
            int attempt = 0;
            while (attempt < 3)
            {
                try
                {
                    if ((this.EuroComm.SerialPort.ReadByte() == 0xAA))
                        return true;
                    else
                        return false;
                }
                catch (TimeoutException)
                {
                    attempt++;
                }
            }

            throw new MessageException("Pokladňa neodpovedala do stanoveného limitu.");
        }

        /// <summary>
        /// Pocka na synchornizačný impulz z pokladnice Euro2000M
        /// </summary>
        internal void Euro2000MWaitToSynch()
        {
            // Waits up to 15 seconds for a 0x00 byte. Timeouts keep the loop going, but any other
            // byte throws at once because only TimeoutException is caught. The elapsed time is
            // checked only between reads, so a read in progress can carry the wait past 15
            // seconds.
            TimeSpan timeLimit = new TimeSpan(0, 0, 15);
            Stopwatch sw = new Stopwatch();

            sw.Start();
            while (sw.Elapsed < timeLimit)
            {
                try
                {
                    if (this.EuroComm.SerialPort.ReadByte() == 0x00)
                        return;
                    else
                        throw new MessageException("Neznámy stav pokladne!");
                }
                catch (TimeoutException) { }
            }

            throw new MessageException("Nepodarilo sa nadviazať komunikáciu s pokladňou - neprišiel synchronizačný impulz.");
        }

        /// <summary>
        /// Dĺžka onlinovacieho paketu
        /// </summary>
        /// <returns></returns>
        private int GetLengthOnlinePacket()
        {
            // On-line packet length is the name width plus 13, so 33 when LengthName is 20.
            // SendPaid, SendEndOnLineComm and SendEndSale size their zero padding from it.
            return this.EuroComm.CashOptions.LengthName + 13;
        }

        /// <summary>
        /// Odošle denný report
        /// </summary>
        internal void SendDayReport()
        {
            // The day report and the X-report share the DayReport command; the single payload byte
            // picks the kind, 1 for the day report and 0 for the X-report.
            this.EuroComm.CashOptions.CanCommand(Commnad.DayReport);
            var data = new List<int>
            {
                1
            };
            clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, data, this.EuroComm.CashType, Commnad.DayReport);
            this.EuroComm.SendCommand(packet);
        }

        /// <summary>
        /// Odošle X-report
        /// </summary>
        internal void SendXReport()
        {
            this.EuroComm.CashOptions.CanCommand(Commnad.DayReport);
            var data = new List<int>
            {
                0
            };
            clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, data, this.EuroComm.CashType, Commnad.DayReport);
            this.EuroComm.SendCommand(packet);
        }

        /// <summary>
        /// Odošle mesačnú uzávierku
        /// </summary>
        internal void SendMonthReport()
        {
            // Refreshes the register info so the protocol version is current. Versions below 410
            // are refused before the permission check.
            this.EuroComm.ReloadCashInfo(false);
            if (this.EuroComm.CashOptions.CashInfo.ProtocolVersion < 410)
            {
                throw new MessageException(String.Format("Vaša pokladnica nepodporuje mesačnú uzávierku, pretože má starší firmware (ver.kom.p. {0}, potrebná je {1}).", this.EuroComm.CashOptions.CashInfo.ProtocolVersion, 410));
            }
            this.EuroComm.CashOptions.CanCommand(Commnad.MonthReport);

            // 1 prints the monthly report; SendXMonthReport sends 0 with the same command.
            var data = new List<int>
            {
                1
            };
            clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, data, this.EuroComm.CashType, Commnad.MonthReport);
            this.EuroComm.SendCommand(packet);
        }

        /// <summary>
        /// Zrobí X-Mesačnú uzávierku
        /// </summary>
        internal void SendXMonthReport()
        {
            // Same version gate and payload scheme as SendMonthReport, with 0 as the payload byte.
            this.EuroComm.ReloadCashInfo(false);
            if (this.EuroComm.CashOptions.CashInfo.ProtocolVersion < 410)
            {
                throw new MessageException(String.Format("Vaša pokladnica nepodporuje mesačnú uzávierku, pretože má starší firmware (ver.kom.p. {0}, potrebná je {1}).", this.EuroComm.CashOptions.CashInfo.ProtocolVersion, 410));
            }
            this.EuroComm.CashOptions.CanCommand(Commnad.MonthReport);

            var data = new List<int>
            {
                0
            };
            clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, data, this.EuroComm.CashType, Commnad.MonthReport);
            this.EuroComm.SendCommand(packet);
        }

        /// <summary>
        /// Načíta PLU
        /// </summary>
        /// <param name="start"></param>
        /// <param name="length"></param>
        /// <param name="priceDispDecimals"></param>
        /// <param name="decimalsShowPrice"></param>
        /// <returns></returns>
        internal PLUCollection ReadPLU(int start, int length, int priceDispDecimals, int decimalsShowPrice)
        {
            this.EuroComm.CashOptions.CanCommand(Commnad.ReadPLU);

            // start arrives 1-based. It is lowered for ReadData and raised again for
            // PLUCollection.GetCollection, so PLU 1 is requested at offset 0 and still numbered 1.
            start -= 1;

            var packet = new clsComm.Packet(clsComm.PacketType.DataBlock, new List<int>(), this.EuroComm.CashType, Commnad.ReadPLU);
            var col = PLUCollection.GetCollection(this.EuroComm.ReadData(packet, start, length, true, this.EuroComm.CashOptions.CountReadPLUInPacket, length), this.EuroComm.CashType, start + 1, priceDispDecimals, euroComm);
            // When DPH is read automatically or controlled, each PLU's DPH index is turned into
            // the rate value. An index missing from the register's table throws, naming the item.
            if (this.EuroComm.AutomaticReadDph || this.EuroComm.ControlDph)
            {
                foreach (PLU col1 in col)
                {
                    var d = this.DPHCollection(decimalsShowPrice).GetDPHByIndex(col1.Flag.DPH);
                    if (d == null)
                        throw new MessageException(string.Format("Pri priraďovaní hodnoty DPH k vyčítaným položkám program nedokázal priradiť hodnotu DPH k indexu DPH {0} na položke '{1}'.", col1.Flag.DPH, col1.Name));
                    col1.DPH = d.DphVal;
                }
            }

            return col;
        }

        /// <summary>
        /// Načíta reportované PLU
        /// </summary>
        /// <param name="start"></param>
        /// <param name="length"></param>
        /// <param name="decimalsDispPrice"></param>
        /// <param name="decimalsShowPrice"></param>
        /// <returns></returns>
        internal SaledPLUCollection ReadReportPLU(int start, int length, int decimalsDispPrice, int decimalsShowPrice)
        {
            this.EuroComm.CashOptions.CanCommand(Commnad.ReadReportPLU);

            // Same 1-based to 0-based shift as ReadPLU; FillDPH then fills the rates from the
            // indices.
            start -= 1;

            var packet = new clsComm.Packet(clsComm.PacketType.DataBlock, new List<int>(), this.EuroComm.CashType, Commnad.ReadReportPLU);
            var col = SaledPLUCollection.GetCollection(this.EuroComm.ReadData(packet, start, length, true, this.EuroComm.CashOptions.CountReadReportPLUInPacket, length), this.EuroComm.CashType, decimalsDispPrice, decimalsShowPrice, false, start + 1, euroComm);
            this.FillDPH(col, decimalsShowPrice);
            return col;
        }

        /// <summary>
        /// Pošle kolekciu PLU
        /// </summary>
        internal void SendPLUWithQuantity(PLUCollection pluCollection, int priceDispDecimals, int decimalsShowPrice)
        {
            // Registers with stock quantities get SetPLUWithQuantity and others get
            // SetPLUWithoutQuantity. The same command is used for the permission check, the
            // packets and the safe send.
            var commnad = this.EuroComm.CashOptions.HasQuantityStock ? Commnad.SetPLUWithQuantity : Commnad.SetPLUWithoutQuantity;
            this.EuroComm.CashOptions.CanCommand(commnad);

            // CheckDPH writes the register's DPH index into each item's Flag.DPH, changing the
            // caller's objects.
            CheckDPH(pluCollection, decimalsShowPrice);

            // Unless the register options allow negative stock to be overwritten, negative
            // quantities are set to 0 on the caller's PLU objects before encoding.
            if (!euroComm.CashOptions.AllowOverwriteNegativeStockQuantity)
            {
                var list = pluCollection.Where(x => x.Quantity < 0).ToList();
                list.ForEach(x =>
               {
                   x.Quantity = 0;
               });
            }

            var packets = new List<clsComm.Packet>();
            int cnt = 0;

            // Each PLU number and any joined PLU number must not exceed CountPLU. The first item
            // outside that range throws before anything is sent, because packets are only
            // collected in this loop.
            foreach (PLU pluItem in pluCollection)
            {
                if (pluItem.PluNumber > this.EuroComm.CashOptions.CountPLU)
                    throw new MessageException("PLU " + pluItem.PluNumber + ", názov '" + pluItem.Name + "' má väčšie číslo PLU, ako je najväčšie možné PLU pokladnice.");

                if (pluItem.Flag.JoinPLU > 0)
                {
                    if (pluItem.Flag.JoinPLU > this.EuroComm.CashOptions.CountPLU)
                        throw new MessageException("PLU " + pluItem.PluNumber + ", názov '" + pluItem.Name + "' má väzbové PLU " + pluItem.Flag.JoinPLU + ", ktoré je väčšie, ako je najväčšie možné PLU pokladnice.");
                }

                List<int> pluData = pluItem.GetPLU(this.EuroComm.CashType, priceDispDecimals, euroComm);
                // A running 0-based counter goes in as two leading bytes, so the first PLU carries
                // 0 and the tenth carries 9, whatever their PLU numbers.
                pluData.Insert(0, clsComm.GetByte(cnt, 0));
                pluData.Insert(1, clsComm.GetByte(cnt, 1));
                clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, pluData, this.EuroComm.CashType, commnad);
                // The packet name, made of the PLU number and item name, identifies the item the
                // packet belongs to.
                packet.Name = "PLU " + pluItem.PluNumber + ", názov '" + pluItem.Name + "'";
                packets.Add(packet);
                cnt++;
            }

            // All packets go out together through SendCommandsSafe, with 1 and the packet count as
            // its last two arguments.
            this.EuroComm.SendCommandsSafe(packets, commnad, 1, packets.Count);
        }

        /// <summary>
        /// Vyčíta počet predaných položiek v PLU na pokladni
        /// </summary>
        /// <returns></returns>
        internal int CountSaledPLU()
        {
            // The reply holds the count in its first two data bytes, which clsComm.GetInt
            // combines.
            this.EuroComm.CashOptions.CanCommand(Commnad.ReadCountSaledPLU);
            var packet = new clsComm.Packet(clsComm.PacketType.DataBlock, new List<int>(), this.EuroComm.CashType, Commnad.ReadCountSaledPLU);
            var data = this.EuroComm.ReadData(packet, 0, 0, false, 1, 1);
            return clsComm.GetInt(data[0].Data[0], data[0].Data[1]);
        }

        /// <summary>
        /// Vyčíta predané PLU
        /// </summary>
        /// <returns></returns>
        internal SaledPLUCollection ReadSaledPLU(int decimalsDispPrice, int decimalsShowPrice)
        {
            // Two round trips: the count first, then the items.
            var count = CountSaledPLU();
            return ReadSaledPLU(count, decimalsDispPrice, decimalsShowPrice);
        }

        /// <summary>
        /// Vyčíta predané PLU
        /// </summary>
        /// <param name="length">Predtým spočítaný počet</param>
        /// <returns></returns>
        internal SaledPLUCollection ReadSaledPLU(int length, int decimalsDispPrice, int decimalsShowPrice)
        {
            this.EuroComm.CashOptions.CanCommand(Commnad.ReadSaledPLU);

            // A zero count throws instead of reading an empty collection.
            if (length == 0)
                throw new MessageException("Pokladňa nemá žiadny predaj s nenulovým množstvom.");

            var packet = new clsComm.Packet(clsComm.PacketType.DataBlock, new List<int>(), this.EuroComm.CashType, Commnad.ReadSaledPLU);
            // Here the count is passed as ReadData's start argument with 0 as the length, unlike
            // the shifted start used by ReadPLU.
            var col = SaledPLUCollection.GetCollection(this.EuroComm.ReadData(packet, length, 0, true, this.EuroComm.CashOptions.CountReadSaledPLUInPacket, length), this.EuroComm.CashType, decimalsDispPrice, decimalsShowPrice, euroComm);
            this.FillDPH(col, decimalsShowPrice);
            return col;
        }

        /// <summary>
        /// Vymaž predané PLU + zrobit report
        /// </summary>
        internal void DeleteSaledPLU(bool printReport)
        {
            this.EuroComm.CashOptions.CanCommand(Commnad.DeleteSaledPLU);

            // The deletion covers the range 0 to CountPLU. The single payload byte asks for a
            // printed report when it is 1.
            int start = 0;
            int length = this.EuroComm.CashOptions.CountPLU;

            var data = new List<int>();
            data.Add(printReport ? 1 : 0);

            var packet = new clsComm.Packet(clsComm.PacketType.DataBlock, data, this.EuroComm.CashType, Commnad.DeleteSaledPLU);
            this.EuroComm.SendCommand(packet, start, length);
        }

        /// <summary>
        /// Načíta veľkosť elektronického žurnálu bez slotu
        /// </summary>
        /// <returns></returns>
        internal decimal LengthJournalText()
        {
            this.EuroComm.CashOptions.CanCommand(Commnad.JournalSize);

            var packet = new clsComm.Packet(clsComm.PacketType.DataBlock, new List<int>(), this.EuroComm.CashType, Commnad.JournalSize);
            var result = this.EuroComm.ReadData(packet, 0, 0, false, 1, 1);
            // The size is a 4-byte number read from offset 4 of the first reply packet.
            var length = (decimal)clsComm.GetDouble(result[0].Data, 4, 4);
            return length;
        }

        /// <summary>
        /// Načíta Text elektronického žurnálu
        /// </summary>
        /// <returns>Žurnál</returns>
        internal Journal ReadTextJournal(bool delete)
        {
            this.EuroComm.CashOptions.CanCommand(Commnad.ReadTextJournal);

            // The journal size is read first, and an empty journal throws.
            decimal length = this.LengthJournalText();

            if (length == 0)
                throw new MessageException("Elektronický žurnál je prázdny.");

            Journal result = new Journal();

            int lengthText = 62;
            // delete selects ReadAndDeleteTextJournal, so reading and clearing happen with one
            // command.
            clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, new List<int>(), this.EuroComm.CashType, delete ? Commnad.ReadAndDeleteTextJournal : Commnad.ReadTextJournal);

            // The size is split with clsComm.GetByte: bytes 2 and 3 form ReadData's start
            // argument, bytes 0 and 1 its length, and the whole size, cast to int, its last
            // argument.
            foreach (clsComm.Packet pckt in this.EuroComm.ReadData(packet, clsComm.GetInt(clsComm.GetByte(length, 2), clsComm.GetByte(length, 3)), clsComm.GetInt(clsComm.GetByte(length, 0), clsComm.GetByte(length, 1)), false, lengthText, (int)length))
            {
                // Each packet's data is split into 24-position lines starting at index 2.
                // GetCashString decodes each line, dropping zero entries and trimming spaces.
                for (int i = 2; i < pckt.Data.Count; i += 24) //Obsahuje velkost tlačenej správy bez 2bajtov konca tlače
                {
                    result.Add(GetCashString(pckt.Data, i, 24));
                }
            }

            return result;
        }

        /// <summary>
        /// Vymaže elektronické archívy
        /// </summary>
        /// <param name="textJournal"></param>
        /// <param name="binaryJournal"></param>
        internal void DeleteJournal(bool textJournal, bool binaryJournal)
        {
            // Both deletions send the same 8 zero bytes. The binary journal is deleted before the
            // text journal, and each command is checked only when it is requested.
            var data = new List<int>();
            data.AddRange(new int[8]);

            if (binaryJournal)
            {
                this.EuroComm.CashOptions.CanCommand(Commnad.DeleteBinaryJournal);
                clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, data, this.EuroComm.CashType, Commnad.DeleteBinaryJournal);
                this.EuroComm.SendCommand(packet, 0, 0);
            }
            if (textJournal)
            {
                this.EuroComm.CashOptions.CanCommand(Commnad.DeleteTextJournal);
                clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, data, this.EuroComm.CashType, Commnad.DeleteTextJournal);
                this.EuroComm.SendCommand(packet, 0, 0);
            }
        }

        /// <summary>
        /// Pošle názvy jednotiek
        /// </summary>
        /// <param name="unit1"></param>
        /// <param name="unit2"></param>
        /// <param name="unit3"></param>
        /// <param name="unit4"></param>
        /// <param name="unit5"></param>
        /// <param name="unit6"></param>
        /// <param name="unit7"></param>
        /// <param name="unit8"></param>
        internal void SendUnitItems(string unit1, string unit2, string unit3, string unit4, string unit5, string unit6, string unit7, string unit8)
        {
            this.EuroComm.CashOptions.CanCommand(Commnad.SendUnitItem);

            // Each unit name is padded with '\0' and cut to exactly 3 characters, so the eight
            // names form a 24-character string; "kilo" is sent as "kil".
            string strUnits = unit1.PadRight(3, '\0').Substring(0, 3) + unit2.PadRight(3, '\0').Substring(0, 3) + unit3.PadRight(3, '\0').Substring(0, 3) + unit4.PadRight(3, '\0').Substring(0, 3) + unit5.PadRight(3, '\0').Substring(0, 3) + unit6.PadRight(3, '\0').Substring(0, 3) + unit7.PadRight(3, '\0').Substring(0, 3) + unit8.PadRight(3, '\0').Substring(0, 3);

            List<int> data = new List<int>();

            // Every character, padding included, goes through GetCashInt.
            foreach (char unit in strUnits)
            {
                data.Add(GetCashInt(unit));
            }

            clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, data, this.EuroComm.CashType, Commnad.SendUnitItem);
            this.EuroComm.SendCommand(packet);
        }

        /// <summary>
        /// Načítanie jednotiek
        /// </summary>
        /// <returns></returns>
        internal string[] ReadUnitItems()
        {
            this.EuroComm.CashOptions.CanCommand(Commnad.ReadUnitItems);
            var packet = new clsComm.Packet(clsComm.PacketType.DataBlock, new List<int>(), this.EuroComm.CashType, Commnad.ReadUnitItems);
            // The reply holds eight 3-byte slots. Each slot is decoded with the system default
            // encoding and trimmed, and its position gives the 1-based unit index that SalePLU
            // sends.
            var data = this.EuroComm.ReadData(packet, 0, 0, false, 1, 2);
            var result = new List<string>();
            for (int i = 0; i < 8; i++)
            {
                var list = data[0].Data.GetRange(i * 3, 3);
                var str = Encoding.Default.GetString(list.ConvertAll(Convert.ToByte).ToArray());
                if (string.IsNullOrEmpty(str))
                    str = "";
                str = str.Trim();
                result.Add(str.ToString());
            }

            return result.ToArray();
        }

        /// <summary>
        /// Pošle názvy tovarových skupoín
        /// </summary>
        /// <param name="dptCollection"></param>
        /// <param name="priceDecimals"></param>
        internal void SendDPT(DPTCollection dptCollection, int priceDecimals, int decimalsShowPrice)
        {
            this.EuroComm.CashOptions.CanCommand(Commnad.SendDPT);

            // CheckDPH sets each department's Flag.DPH to the register's index for its rate before
            // the data is built.
            CheckDPH(dptCollection, decimalsShowPrice);

            List<int> data = dptCollection.GetDPTCollection(priceDecimals, this.EuroComm);
            // With the ElcomRegDPHTest debug parameter on, the departments with their rates and
            // indices, and the encoded bytes, are logged before sending.
            if (GlobalGalviren.DebugModeParams.GetValueBoolean("ElcomRegDPHTest"))
                GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("Zoznam DPT: {0}", ToolsLocal.Join(dptCollection.Select(x => string.Format("DPT{1}={0}(dph {2}% index={3})", x.Name, x.DPTNumber, x.DPH, x.Flag.DPH)).ToList(), ", ")), false, false, ToolsLocal.Join(data.Select(x => x.ToString()).ToList(), "-"), Array.Empty<object>());
            clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, data, this.EuroComm.CashType, Commnad.SendDPT);

            this.EuroComm.SendCommand(packet);
        }

        /// <summary>
        /// Pošle QuickPLU na pokladňu
        /// </summary>
        /// <param name="quickPLUCollection"></param>
        internal void SendQuickPLU(QuickPLUCollection quickPLUCollection)
        {
            this.EuroComm.CashOptions.CanCommand(Commnad.SendQuickPLU);

            var data = quickPLUCollection.GetQuickPLUCollection(this.EuroComm);
            var packets = new List<clsComm.Packet>();
            // Quick keys are split by model. EuroF2100 sends 1872 entries in two packets of 1482
            // and 390, EuroF200 sends the first 520 in one packet, and other models throw.
            if (this.EuroComm.CashOptions.CashShortType == CashShortType.EuroF2100)
            {
                packets.Add(new clsComm.Packet(clsComm.PacketType.DataBlock, data.GetRange(0, 1482), this.EuroComm.CashType, Commnad.SendQuickPLU));
                packets.Add(new clsComm.Packet(clsComm.PacketType.DataBlock, data.GetRange(1482, 390), this.EuroComm.CashType, Commnad.SendQuickPLU));
            }
            else if (this.EuroComm.CashOptions.CashShortType == CashShortType.EuroF200)
            {
                packets.Add(new clsComm.Packet(clsComm.PacketType.DataBlock, data.GetRange(0, 520), this.EuroComm.CashType, Commnad.SendQuickPLU));
            }
            else
                throw new MessageException("Pre zvolenú pokladňu nie je implementované napĺňanie programovateľných kláves.");

            // The per-packet count given to SendCommandsSafe is CountQuickPLU divided by the
            // number of packets, using integer division.
            this.EuroComm.SendCommandsSafe(packets, Commnad.SendQuickPLU, this.EuroComm.CashOptions.CountQuickPLU / packets.Count, this.EuroComm.CashOptions.CountQuickPLU);
        }

        /// <summary>
        /// Načíta QuickPLY z pokladnice
        /// </summary>
        internal QuickPLUCollection ReadQuickPLU()
        {
            this.EuroComm.CashOptions.CanCommand(Commnad.ReadQuickPLU);

            clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, new List<int>(), this.EuroComm.CashType, Commnad.ReadQuickPLU);
            return QuickPLUCollection.GetCollection(this.EuroComm.ReadData(packet, 0, 0, false, 1, 2), this.EuroComm.CashType);
        }

        /// <summary>
        /// Otestuje komunikáciu s pokladňou
        /// </summary>
        public SystemFlag TestCommunication()
        {
            // Reloads cash info with true, then reads the flag directly through ReadSystemFlag, so
            // the result is neither cached nor checked for safe mode or clock. The DPH read with 2
            // decimals is one more round trip whose result is discarded.
            this.EuroComm.ReloadCashInfo(true);
            var result = this.ReadSystemFlag();
            this.ReadDPH(Commnad.ReadDPH, 2);
            return result;
        }

        /// <summary>
        /// Precitanie DPH
        /// </summary>
        internal DPHCollection ReadDPH(int decimalsShowPrice)
        {
            return this.ReadDPH(Commnad.ReadDPH, decimalsShowPrice);
        }

        /// <summary>
        /// Precitanie DPH
        /// </summary>
        private DPHCollection ReadDPH(Commnad cmd, int decimalsShowPrice)
        {
            // The permission check always names ReadDPH, whichever command the packet carries.
            this.EuroComm.CashOptions.CanCommand(Commnad.ReadDPH);

            var packet = new clsComm.Packet(clsComm.PacketType.DataBlock, new List<int>(), this.EuroComm.CashType, cmd);
            return Galviren.Devices.Euro.DPHCollection.GetCollection(this.EuroComm.ReadData(packet, 0, 0, false, 1, 2), decimalsShowPrice);
        }

        /// <summary>
        /// Prepočítanie a overenie DPH pred odoslaním
        /// </summary>
        public void CheckDPH(DPTCollection collection, int decimalsShowPrice)
        {
            // Both CheckDPH overloads and FillDPH do nothing unless automatic DPH reading or DPH
            // control is on.
            if (!this.EuroComm.AutomaticReadDph && !this.EuroComm.ControlDph)
                return;

            foreach (DPT col in collection)
            {
                // The percentage is matched against the cached table. An unknown rate throws with
                // the department name; otherwise its index overwrites Flag.DPH.
                var d = this.DPHCollection(decimalsShowPrice).GetDPH(col.DPH);
                if (d == null)
                    throw new MessageException(string.Format("Na tovarovej položke '{1}' je DPH {0}%, ktorá nie je v pokladni nastavená.", col.DPH, col.Name));
                col.Flag.DPH = d.DphIndex;
            }
        }

        /// <summary>
        /// Prepočítanie a overenie DPH pred odoslaním
        /// </summary>
        public void CheckDPH(PLUCollection collection, int decimalsShowPrice)
        {
            if (!this.EuroComm.AutomaticReadDph && !this.EuroComm.ControlDph)
                return;
            // Same percentage-to-index mapping as the department overload, applied to each PLU.
            foreach (PLU col in collection)
            {
                var d = this.DPHCollection(decimalsShowPrice).GetDPH(col.DPH);
                if (d == null)
                    throw new MessageException(string.Format("Na položke PLU '{1}' je DPH {0}%, ktorá nie je v pokladni nastavená.", col.DPH, col.Name));
                col.Flag.DPH = d.DphIndex;
            }
        }

        /// <summary>
        /// Zistenie hodnoty DPH na základe indexu
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="decimalsShowPrice"></param>
        public void FillDPH(SaledPLUCollection collection, int decimalsShowPrice)
        {
            if (!this.EuroComm.AutomaticReadDph && !this.EuroComm.ControlDph)
                return;
            foreach (SaledPLU col in collection)
            {
                // Reverse direction: the index read from the register becomes the rate value on
                // each item's PLU.
                var d = this.DPHCollection(decimalsShowPrice).GetDPHByIndex(col.PLU.Flag.DPH);
                if (d == null)
                    throw new MessageException(string.Format("Na položke PLU '{1}' je DPH s poradovým číslom {0}, ktorá neexistuje.", col.PLU.Flag.DPH, col.PLU.Name));
                col.PLU.DPH = d.DphVal;
            }
        }

        /// <summary>
        /// Načíta systémový príznak z pokladne
        /// </summary>
        internal SystemFlag ReadSystemFlag()
        {
            // Register info is refreshed before every flag read, and the raw data of the first
            // reply packet goes into a new SystemFlag.
            this.EuroComm.ReloadCashInfo(false);
            this.EuroComm.CashOptions.CanCommand(Commnad.ReadSystemFlag);

            var packet = new clsComm.Packet(clsComm.PacketType.DataBlock, new List<int>(), this.EuroComm.CashType, Commnad.ReadSystemFlag);
            var data = this.EuroComm.ReadData(packet, 0, 0, false, 1, 2);

            return new SystemFlag(EuroComm) { Data = data[0].Data };
        }

        /// <summary>
        /// Odomkne pokladnicu
        /// </summary>
        internal void OpenCashDrawer()
        {
            this.EuroComm.CashOptions.CanCommand(Commnad.OpenCashDrawer);
            var data = new List<int>();
            // Fixed two-byte payload: 1, 1.
            data.Add(1);
            data.Add(1);
            clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, data, this.EuroComm.CashType, Commnad.OpenCashDrawer);

            this.EuroComm.SendCommand(packet);
        }

        /// <summary>
        /// Vloženie alebo výber hotovosti
        /// </summary>
        /// <param name="type"></param>
        /// <param name="userName"></param>
        /// <param name="text"></param>
        /// <param name="currencyType"></param>
        /// <param name="cashType"></param>
        /// <param name="val"></param>
        /// <param name="decimalsShowPrice"></param>
        public void CashInOut(int type, string userName, string text, int currencyType, int cashType, decimal val, int decimalsShowPrice)
        {
            this.EuroComm.CashOptions.CanCommand(Commnad.CashInOut);
            var data = new List<int>();
            // Payload: type, 48 text positions, currency type, cash type, then the amount as a
            // word.
            data.Add(type);

            if (string.IsNullOrEmpty(text))
            {
                text = "";
            }

            if (string.IsNullOrEmpty(userName))
            {
                userName = "";
            }

            // User name and text are each forced to exactly 24 characters, cut or space-padded, so
            // the 48 positions hold the name first and the text second.
            if (userName.Length > 24)
                userName = userName.Substring(0, 24);

            if (text.Length > 24)
                text = text.Substring(0, 24);

            if (userName.Length < 24)
                userName = userName.PadRight(24, ' ');

            if (text.Length < 24)
                text = text.PadRight(24, ' ');

            string send = userName + text;
            data.AddRange(GetCashText(send, 48));

            data.Add(currencyType);
            data.Add(cashType);

            // The cast truncates instead of rounding: 12.349 with 2 decimals gives 1234.
            int value = (int)(val * (decimal)Math.Pow(10, decimalsShowPrice));
            data.AddRange(clsComm.GetWord(value));

            clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, data, this.EuroComm.CashType, Commnad.CashInOut);
            this.EuroComm.SendCommand(packet);
        }

        /// <summary>
        /// Tlač intervalovej - prevádzkovej uzávierky Elcom vzór F500FP
        /// </summary>
        internal void PrintIntervalReport(IntervalReport report)
        {
            // Only the EuroF500FP is supported; for other types the user is told to run the report
            // on the register.
            if (this.Config.CashType != CashType.EuroF500FP)
                throw new MessageException("Intervalovú uzávierku musíte spraviť priamo na pokladni.");

            this.EuroComm.CashOptions.CanCommand(Commnad.PrintIntervalReport);

            var data = new List<int>();
            // Both flags are inverted: 0 means a detailed report and 0 means a date range.
            data.Add(report.Detail ? 0 : 1);
            data.Add(report.StartEndIsDate ? 0 : 1);

            // Twelve digits follow: two dates as ddMMyy, or two numbers padded to 6 digits, so
            // start 42 and end 1005 give 000042001005.
            string str = "";
            if (report.StartEndIsDate)
            {
                str += report.StartDate.ToString("ddMMyy");
                str += report.EndDate.ToString("ddMMyy");
            }
            else
            {
                str += report.StartNo.ToString().PadLeft(6, '0');
                str += report.EndNo.ToString().PadLeft(6, '0');
            }

            foreach (char c in str)
            {
                // Each character becomes its own entry, converted through ToolsLocal.ConvertType
                // to int.
                data.Add((int)ToolsLocal.ConvertType(c.ToString(), typeof(int), 0));
            }

            clsComm.Packet packet = new clsComm.Packet(clsComm.PacketType.DataBlock, data, this.EuroComm.CashType, Commnad.PrintIntervalReport);
            this.EuroComm.SendCommand(packet);
        }

        /// <summary>
        /// Prevedie text na osmiciový formát pokladne (string na cislo, ktore poumindie znak)
        /// </summary>
        /// <param name="text"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        internal static int[] GetCashText(string text, int length)
        {
            // Fixed-width encoding: text shorter than length is padded with 0 and longer text is
            // cut. Example: "áč" with length 3 gives 123, 127, 0.
            var result = new int[length];

            for (int i = 0; i < length; i++)
            {
                result[i] = i < text.Length ? GetCashInt(text[i]) : 0;
            }

            return result;
        }

        /// <summary>
        /// Prevedie unicode string na osmiciový formát pokladne (ALT Invariant - CP620)
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        internal static int GetCashInt(char val)
        {
            // Slovak accented letters map to 123 to 156 in lowercase/uppercase pairs, the listed
            // symbols become 32, and everything else falls to the default branch.
            switch (val)
            {
                case 'á': return 123;
                case 'Á': return 124;
                case 'ä': return 125;
                case 'Ä': return 126;
                case 'č': return 127;
                case 'Č': return 128;
                case 'ď': return 129;
                case 'Ď': return 130;
                case 'é': return 131;
                case 'É': return 132;
                case 'í': return 133;
                case 'Í': return 134;
                case 'ĺ': return 135;
                case 'Ĺ': return 136;
                case 'ľ': return 137;
                case 'Ľ': return 138;
                case 'ň': return 139;
                case 'Ň': return 140;
                case 'ó': return 141;
                case 'Ó': return 142;
                case 'ô': return 143;
                case 'Ô': return 144;
                case 'ŕ': return 145;
                case 'Ŕ': return 146;
                case 'š': return 147;
                case 'Š': return 148;
                case 'ť': return 149;
                case 'Ť': return 150;
                case 'ú': return 151;
                case 'Ú': return 152;
                case 'ý': return 153;
                case 'Ý': return 154;
                case 'ž': return 155;
                case 'Ž': return 156;
                //Elcom don't cover this
                case '[':
                case ']':
                case '\\':
                case '`':
                case '^':
                case '_':
                case '\x00A0':
                case '×':
                case 'Ł':
                    return 32;
                default:
                    {
                        // Characters outside the table go through
                        // Tools.Text.Text.ConvertNationalToBasic, and the first character of its
                        // result is returned as the code.
                        var unicode = val.ToString();
                        return Tools.Text.Text.ConvertNationalToBasic(unicode)[0];
                    }
            }
        }

        /// <summary>
        /// Z pokladnicového formátu stringu do stringu PHP
        /// </summary>
        /// <param name="data"></param>
        /// <param name="start"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        internal static string GetCashString(List<int> data, int start, int length)
        {
            // Reverse of GetCashText over a slice: zero entries are skipped rather than ending the
            // text, and the result is trimmed.
            var result = "";

            for (int i = start; i < start + length; i++)
            {
                if (data[i] != 0)
                {
                    result += GetCashChar(data[i]).ToString();
                }
            }

            return result.Trim();
        }

        /// <summary>
        /// Naplní list ciselnym formatom pokladnice
        /// </summary>
        /// <param name="data"></param>
        /// <param name="start"></param>
        /// <param name="length"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        internal static int[] FillCashData(int[] data, int start, int length, string text)
        {
            // At most length positions are written; a longer text is cut.
            for (int i = start; i < start + length; i++)
            {
                // Positions after the end of text keep their previous values. Nothing is
                // zero-filled here, and the same array is returned.
                if (i - start >= text.Length)
                {
                    break;
                }
                data[i] = GetCashInt(text[i - start]);
            }
            return data;
        }

        /// <summary>
        /// Vráti ciselny kod z pokladnica na preklad do ALT Invariant CP620
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        internal static char GetCashChar(int val)
        {
            // Inverse of GetCashInt for 123 to 156, plus codes 157 to 159, 31 and 91 to 96, which
            // map to fixed symbols. Other values below 256 are cast directly and larger ones
            // become '?'. The two tables differ: '[' is encoded as 32, while code 91 decodes to
            // '†'.
            switch (val)
            {
                case 123: return 'á';
                case 124: return 'Á';
                case 125: return 'ä';
                case 126: return 'Ä';
                case 127: return 'č';
                case 128: return 'Č';
                case 129: return 'ď';
                case 130: return 'Ď';
                case 131: return 'é';
                case 132: return 'É';
                case 133: return 'í';
                case 134: return 'Í';
                case 135: return 'ĺ';
                case 136: return 'Ĺ';
                case 137: return 'ľ';
                case 138: return 'Ľ';
                case 139: return 'ň';
                case 140: return 'Ň';
                case 141: return 'ó';
                case 142: return 'Ó';
                case 143: return 'ô';
                case 144: return 'Ô';
                case 145: return 'ŕ';
                case 146: return 'Ŕ';
                case 147: return 'š';
                case 148: return 'Š';
                case 149: return 'ť';
                case 150: return 'Ť';
                case 151: return 'ú';
                case 152: return 'Ú';
                case 153: return 'ý';
                case 154: return 'Ý';
                case 155: return 'ž';
                case 156: return 'Ž';
                case 157: return '¥';
                case 158: return '^';
                case 159: return '€';
                case 31: return '~';
                case 91: return '†';
                case 92: return '‡';
                case 93: return ']';
                case 94: return '^';
                case 95: return '_';
                case 96: return '`';
                default:
                    if (val < 256)
                        return (char)val;
                    else
                        return '?';
            }
        }
    }
}
