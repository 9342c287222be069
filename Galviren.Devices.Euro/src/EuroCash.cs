/*
 * Drives a fiscal cash register over a serial port, adapting the application's generic bill,
 * report, PLU, VAT and journal requests to calls on the clsPacket object held in euroPacket and
 * its clsComm channel. Each public device operation forwards to the packet layer and then closes
 * the serial port in a finally block, so every call leaves the port closed whether it succeeded or
 * threw. SendBill is the main path: it validates the bill, checks that item totals match the
 * payments, sends each item, then each payment, ends the sale and tries to read back the new bill
 * number. The decimal-place properties decide whether price and quantity precision come from the
 * application configuration or from the register's system flags, and they can refuse to continue
 * when the two disagree. Customer display calls do not use the register port; they are forwarded
 * to the external devices listed in the configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galviren;
using Galviren.Models;
using Galviren.Models.Devices;
using System.Threading;
using System.Diagnostics;
using System.Data.SqlTypes;
using Tools;
using Tools.Text;

namespace Galviren.Devices.Euro
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class EuroCash : ICash, ICustomerDisplay, IOutputDriver, IDisposable
    {
        /// <summary>
        /// aplikácia pre komunikáciu s EUROPLAYOM
        /// </summary>
        clsPacket euroPacket;




        /// <summary>
        /// Raised by SendBill with a percentage between 20 and 80 while items are sent.
        /// </summary>
        public event ShowProgressEventHandler ShowProgress;
        /// <summary>
        /// Exceptions thrown by a subscriber are swallowed, so a failing progress handler cannot
        /// abort a sale that is half sent to the register.
        /// </summary>
        void OnShowProgress(int progress)
        {
            if (ShowProgress != null)
                try { ShowProgress(progress); }
                catch { }
        }


        #region "konstruktor"
        /// <summary>
        /// konsturktor
        /// </summary>
        public EuroCash()
        {
            // The packet is built with its own default configuration here, so Config and the
            // Decimals properties read whatever clsPacket sets up.
            EuroPacket = new clsPacket();
        }

        /// <summary>
        /// konsturktor
        /// </summary>
        /// <param name="port">COM port</param>
        /// <param name="speed">rýchlosť</param>
        public EuroCash(int port, int speed, CashType type, int cashNo, int priceDecimals)
        {
            // Builds the register configuration from the separate arguments, so this constructor
            // and the IConfigDevice one end in the same state.
            ConfigRegElcom config = new ConfigRegElcom();
            config.Port = port;
            config.Speed = speed;
            config.CashType = type;
            config.DecimalsDispPrice = priceDecimals;

            // The packet owns this configuration from here on; the Config property reads and
            // writes it through EuroPacket.
            EuroPacket = new clsPacket(config);

            // Goes through the property setter, which writes to the packet's Config, not to a
            // field of this class.
            DecimalsDispPrice = config.DecimalsDispPrice;
            // The rounding precision is seeded with the display precision, so both start equal
            // until DecimalsRoundPrice is set on its own.
            DecimalsRoundPrice = config.DecimalsDispPrice;
        }

        /// <summary>
        /// Informácie o zariadení.
        /// </summary>
        public InfoDevice GetDeviceInfo()
        {
            return null;
        }

        /// <summary>
        /// konsturktor
        /// </summary>
        /// <param name="configDevice">konfigurácia</param>
        public EuroCash(IConfigDevice configDevice)
        {
            // For any other configuration type EuroPacket is left unset, so it has to be assigned
            // through the EuroPacket property before any other member is used.
            if (configDevice is ConfigRegElcom)
            {
                ConfigRegElcom config = configDevice as ConfigRegElcom;
                EuroPacket = new clsPacket(config);

                DecimalsDispPrice = config.DecimalsDispPrice;
                DecimalsRoundPrice = config.DecimalsDispPrice;
            }
        }
        #endregion


        /// <summary>
        /// Vlastnosť pre definovanie a získanie paketu EuroPacket.
        /// </summary>
        public clsPacket EuroPacket
        {
            // Every member that talks to the device goes through this packet, so replacing it also
            // replaces Config and EuroComm.
            get { return euroPacket; }
            set { euroPacket = value; }
        }

        /// <summary>
        /// Konfigurácia
        /// </summary>
        public ConfigRegElcom Config
        {
            // Not stored here: it reads and writes the packet's configuration, so setting it
            // changes what the packet uses for later commands.
            get { return EuroPacket.Config; }
            set { EuroPacket.Config = value; }
        }


        /// <summary>
        /// EuroComm
        /// </summary>
        public clsComm EuroComm
        {
            // Shortcut to the packet's channel, which carries the control switches
            // (AutomaticDecimalsControl, ControlDecimlasCount, ControlSafeMode) and the cached
            // cash info.
            get { return this.EuroPacket.EuroComm; }
        }


        /// <summary>
        /// Počet desatinných miest ceny pre zaokrúhlovanie výsledku faktúry.
        /// </summary>
        public int DecimalsRoundPrice
        {
            // Precision resolution, in order: with automatic control the register's system flag
            // wins; otherwise, if count checking is on and the application and register differ,
            // the sale is stopped; otherwise the application setting is used.
            get
            {
                // kontrola nastavenia kódu 9,6,7,8     // pomocou servisnej funkcie
                if (EuroComm.ControlSafeMode || euroPacket.CheckDateTime)
                {
                    int? value = EuroPacket.SystemFlag.DecimalsRoundPrice;
                }

                // 20150528, pozor aby to vracalo hodnotu
                if (EuroComm.AutomaticDecimalsControl)
                    return EuroPacket.SystemFlag.DecimalsRoundPrice;
                // Example: Config says 2 decimals, the register's flag says 1, count checking is
                // on, so a MessageException naming both values is thrown before any price is
                // rounded.
                if (EuroComm.ControlDecimlasCount && Config.DecimalsRoundPrice != EuroPacket.SystemFlag.DecimalsRoundPrice)
                    throw new MessageException(string.Format("Aplikácia a pokladňa nemajú rovnako nastavené zaokrúhľovanie ceny položiek (priznak 1, číslica 5). Aplikácia={0}, Pokladňa={1}.", Config.DecimalsRoundPrice, EuroPacket.SystemFlag.DecimalsRoundPrice));
                return Config.DecimalsRoundPrice;
            }
            set
            {
                // Writes only the application side; the register's own flag is not changed, so
                // with count checking on a mismatch will still be reported on the next read.
                Config.DecimalsRoundPrice = value;
            }
        }

        /// <summary>
        /// (obsolete)Počet desatinných miest ceny.
        /// </summary>
        public int DecimalsPrice
        {
            // Plain alias of DecimalsDispPrice, sharing its checks and storage.
            get { return DecimalsDispPrice; }
            set { DecimalsDispPrice = value; }
        }

        /// <summary>
        /// Počet desatinných miest ceny pre tlač.
        /// </summary>
        public int DecimalsDispPrice
        {
            // Same resolution order as DecimalsRoundPrice, but against the register's
            // display-price flag; this value scales item prices sent in SendBill, ReadPLU and
            // SendPLUWithQuantity.
            get
            {                // kontrola nastavenia kódu 9,6,7,8
                if (EuroComm.ControlSafeMode || euroPacket.CheckDateTime)
                {
                    int? value = EuroPacket.SystemFlag.DecimalsDispPrice;
                }

                // 20150528, pozor aby to vracalo hodnotu
                if (EuroComm.AutomaticDecimalsControl)
                    return EuroPacket.SystemFlag.DecimalsDispPrice;
                // Throws on mismatch only when count checking is on; with both switches off the
                // configured value is returned without comparison.
                if (EuroComm.ControlDecimlasCount && Config.DecimalsDispPrice != EuroPacket.SystemFlag.DecimalsDispPrice)
                    throw new MessageException(string.Format("Aplikácia a pokladňa nemajú rovnako nastavené počet desatinných miest pre zobrazenie ceny položiek (príznak 2, číslica 4). Aplikácia={0}, Pokladňa={1}.", Config.DecimalsDispPrice, EuroPacket.SystemFlag.DecimalsDispPrice));
                return Config.DecimalsDispPrice;
            }
            set
            {
                Config.DecimalsDispPrice = value;
            }
        }

        /// <summary>
        /// Počet desatinných miest pre zobrazenie ceny.
        /// </summary>
        public int DecimalsShowPrice
        {
            // Unlike the other precisions, this getter always returns the register's flag, so
            // Config.DecimalsShowPrice set below has no effect on what is read back here.
            get
            {
                // kontrola nastavenia kódu 9,6,7,8
                if (EuroComm.ControlSafeMode || euroPacket.CheckDateTime)
                {

                    int? value = EuroPacket.SystemFlag.DecimalsShowPrice;
                }

                // neda sa definovat Automaticky
                _ = EuroComm.AutomaticDecimalsControl;
                // Used to scale payment amounts, cash in/out values and VAT reads, so it follows
                // the register and never the application.
                return EuroPacket.SystemFlag.DecimalsShowPrice;
            }
            set
            {
                Config.DecimalsShowPrice = value;
            }
        }


        /// <summary>
        /// Počet desatinných miest množstvá.
        /// </summary>
        public int DecimalsQuantity
        {
            // Quantity precision has no safe-mode pre-read; otherwise it follows the same order:
            // register flag under automatic control, a mismatch error under count checking, else
            // the configured value.
            get
            {
                if (EuroComm.AutomaticDecimalsControl)
                    return EuroPacket.SystemFlag.DecimalsInputQuantity;
                // Example: Config 3 decimals, register 2, count checking on, so the message lists
                // Aplikácia=3, Pokladňa=2 and the sale does not start.
                if (EuroComm.ControlDecimlasCount && Config.DecimalsQuantity != EuroPacket.SystemFlag.DecimalsInputQuantity)
                    throw new MessageException(string.Format("Aplikácia a pokladňa nemajú rovnako nastavené zaokrúhľovanie množstva. Aplikácia={0}, Pokladňa={1}.", Config.DecimalsQuantity, EuroPacket.SystemFlag.DecimalsInputQuantity));
                return Config.DecimalsQuantity;
            }
            set
            {
                // Only the application setting changes; the register's input-quantity flag stays
                // as it is.
                Config.DecimalsQuantity = value;
            }

        }


        /// <summary>
        /// Vlastnosť umožňuje otvoriť alebo zatvoriť komunikačný kanál na qubder pokldnici
        /// </summary>
        public bool PortOpen
        {
            // Reports the live state of the serial port owned by the packet's channel.
            get { return EuroPacket.EuroComm.SerialPort.IsOpen; }
            set
            {
                // Setting true opens the port explicitly; every operation in this class sets false
                // in its finally block, so the port is closed after each call.
                if (value)
                    this.EuroPacket.EuroComm.SerialPort.OpenPort();
                else
                    EuroPacket.EuroComm.SerialPort.ClosePort();
            }
        }


        /// <summary>
        /// CashType
        /// </summary>
        public CashType CashType          // obsolete
        {
            // Passes straight through to the packet, which keeps the register type used for
            // protocol choices.
            get { return EuroPacket.CashType; }
            set { EuroPacket.CashType = value; }
        }

        /// <summary>
        /// MemoryModul is Used
        /// </summary>
        public bool MemoryModule
        {
            // Stored in the channel's cash options rather than the configuration, so it lives as
            // long as that channel object.
            get { return EuroComm.CashOptions.MemoryModule; }
            set { EuroComm.CashOptions.MemoryModule = value; }
        }



        /// <summary>
        /// Odoslenie generického rozhrania typu Bill.
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        public bool SendBill(Bill bill)
        {
            // The try/finally closes the port on every exit, including validation errors thrown
            // before anything is sent.
            try
            {
                // Non-fiscal documents are rejected before any communication, so nothing is
                // printed for them.
                if (bill.NonFiscal)
                    throw new MessageException("Zariadenie nepodporuje tlač nefiskálneho dokladu.");

                // maximálny počet položiek na účtenke
                int billItemsLimit = 49;
                // The check counts every entry in BillItems, including TotalSumar and unnamed
                // items: 49 entries pass, 50 are rejected.
                if (bill.BillItems.Count > billItemsLimit)
                    throw new MessageException("Euro pokladňa nemôže predať viac, ako " + billItemsLimit.ToString() + " položiek na jednej účtenke.");


                // Refreshes the cached cash info without forcing a full reload, so the protocol
                // version checked below and after the sale is current.
                this.EuroPacket.EuroComm.ReloadCashInfo(false);

                // ak je to typ tlače faktúry, tak je protocol verzia 40.9 a vyssia..
                if (bill.BillType == BillType.PaperPayment)
                {
                    // Invoice payments need protocol 409 or higher; older firmware is rejected
                    // before any item is sent.
                    if (EuroComm.CashOptions.CashInfo.ProtocolVersion < 409)
                        throw new MessageException("Aktuálna verzia firmware registračnej pokladnice nepodporuje úhradu faktúry. Pokladnicu je potrebné aktualizovať.");
                }


                // VAT validation stops at the first TotalSumar item, the same boundary the sum
                // check and the sending loop use, so items after it are neither checked nor sent.
                foreach (BillItem billItem in bill.BillItems)
                {
                    // Only Normal items are validated; other item types pass through without a VAT
                    // check.
                    if (billItem.ItemType == ItemType.TotalSumar)
                        break;
                    if (billItem.ItemType == ItemType.Normal)
                    {
                        // A missing VAT level stops the sale with an Error-level message, before
                        // any item reaches the register.
                        if (!billItem.Dph.HasValue)
                            throw new MessageException(string.Format("Položka '{0}' nemá zadanú hladinu DPH. Predaj nemôže pokračovať.", billItem.Name), TraceEventType.Error);
                        // With AutomaticReadDph on, the register's VAT table is read (scaled with
                        // DecimalsShowPrice) and the item's rate must exist in it; with the switch
                        // off the rate is sent unchecked.
                        if (EuroComm.AutomaticReadDph && euroPacket.DPHCollection(DecimalsShowPrice).GetDPH(billItem.Dph.Value ?? 0) == null)
                            throw new MessageException(string.Format("Na položke '{1}' je DPH {0}%, ktorá nie je v pokladni nastavená.", billItem.Dph.Value, billItem.Name));
                    }
                }


                #region "Kontrola súčtu cien"
                // Kontrola súčtu cien
                if (!bill.NonFiscal)
                {
                    // The sum check only runs when there is at least one positive payment other
                    // than rounding; a bill with no such payment skips it.
                    Bill.Payment[] paymentsWithourRounding = bill.Payments.Where(x => x.MediumOfPayment != MediumOfPayment.Rounding && x.PaymentValue > 0).ToArray();
                    if (paymentsWithourRounding.Count() > 0)
                    {
                        // vypocitanie konecnej ceny k platbe
                        decimal sumPrice = 0;
                        // Recomputes the bill total the way the register will: each price and
                        // quantity is rounded to the register precisions, and each line total is
                        // rounded to DecimalsRoundPrice.
                        foreach (BillItem item in bill.BillItems)
                        {
                            if (item.ItemType == ItemType.TotalSumar)
                                break;
                            // Items with a zero unit price add nothing and are skipped; a null
                            // price still enters the loop and counts as 0.
                            if (item.ItemType == ItemType.Normal && item.UnitPrice != 0)
                            {
                                decimal m_price = Round(item.UnitPrice ?? 0, DecimalsDispPrice);
                                decimal m_quantity = Round(item.Quantity ?? 0, DecimalsQuantity);
                                // For invoice payments the quantity sign is kept as given; for
                                // sales, a Normal line counts positive and a Storno or
                                // NegativeItem line counts negative whatever sign it arrived with.
                                if (bill.BillType != BillType.PaperPayment)
                                {
                                    if (item.SpecificationSale == SaleItemTask.Normal)
                                        m_quantity = Math.Abs(m_quantity);
                                    else if (item.SpecificationSale == SaleItemTask.Storno || item.SpecificationSale == SaleItemTask.NegativeItem)
                                        m_quantity = -Math.Abs(m_quantity);
                                }
                                // Example: two Normal lines of 1.50 x 2 and a Storno of 0.40 x 1
                                // give 3.00 + 0.00 - 0.40 = 2.60.
                                sumPrice += Round(m_price * m_quantity, DecimalsRoundPrice);
                            }
                        }

                        // The bill's rounding entry is folded into the item total, for example
                        // 2.62 plus a rounding of -0.02 gives 2.60 to compare with payments.
                        if ((bill.RoundingTotal?.PaymentValue ?? 0) != 0)
                            sumPrice += bill.RoundingTotal?.PaymentValue ?? 0;

                        // platby
                        IEnumerable<Bill.Payment> payments = bill.Payments.Where(x => x.MediumOfPayment != MediumOfPayment.Rounding);
                        // The comparison is done only when the item total is positive; refund-only
                        // bills with a negative total skip it.
                        if (payments.Count() > 0 && sumPrice > 0)
                        {
                            // platby
                            decimal sumPayment = payments.Sum(x => (x.MediumOfPayment == MediumOfPayment.RetrunContainer ? -1 : 1) * x.PaymentValue);
                            if (sumPayment != 0 && sumPrice != 0)
                            {
                                // Absolute values are compared, so a total and a payment sum that
                                // differ only in sign are treated as equal.
                                if (Math.Abs(sumPayment) != Math.Abs(sumPrice))
                                {
                                    // DeniedTotalPriceWithPaymentsDiff selects the outcome: when
                                    // set, the error is thrown and nothing is sent; otherwise it
                                    // is logged as a warning and the sale continues.
                                    MessageException mEx = new MessageException(string.Format("Účtenka nemá správne definované platidlá (suma platidiel:{1}, suma účtenky: {0}). Skontrolujte prosím nastavenie zaokrúhľovania.", sumPrice.ToString("0.00"), sumPayment.ToString("0.00")), Config.DeniedTotalPriceWithPaymentsDiff ? TraceEventType.Error : TraceEventType.Warning, bill.OriginalXml);
                                    // nekritická chyba
                                    if (Config.DeniedTotalPriceWithPaymentsDiff == true)
                                        throw mEx;
                                    // Reached only in the non-blocking case, so the difference is
                                    // reported to the application's handler and sending proceeds.
                                    GlobalGalviren.HandleException(mEx);
                                }
                            }
                        }
                    }
                }


                #endregion


                Boolean isSend = true;
                decimal sum = 0;

                // Progress runs from 20 to 75 across the items, 80 after them.
                OnShowProgress(20);

                // Vypocitanie progress baru + progress bar
                int st = 20; int en = 75;
                int itemsCount = bill.BillItems.Count();
                // Example: 10 items give (75-20)/10 = 5, so progress goes 25, 30 and so on up to
                // 70; with no items the step would be 55.
                int itemsStep = itemsCount > 0 ? (int)(1.0m * (en - st) / itemsCount) : en - st;
                int k = 0;

                // --> odoslanie a tlac celkoveho zoznamu
                foreach (BillItem billItem in bill.BillItems)
                {
                    k++;
                    // Progress advances for every entry, including null, unnamed and non-Normal
                    // ones, before the entry is examined.
                    OnShowProgress(st + itemsStep * k);

                    if (billItem != null)
                    {
                        // Items after a TotalSumar item are neither sent nor counted, matching the
                        // validation and the sum check above.
                        if (billItem.ItemType == ItemType.TotalSumar)
                            break;
                        if (billItem.ItemType == ItemType.Normal)
                        {
                            // položku bez názvu preskočím
                            if (string.IsNullOrEmpty(billItem.Name))
                            {
                                // An unnamed item still counted in the sum check above, but it is
                                // not sent to the register, which can make the printed total
                                // differ from the checked one.
                                continue;
                            }

                            // Invoice payments use the invoice command and send price and quantity
                            // as they are, without the sale or refund split below.
                            if (bill.BillType == BillType.PaperPayment)
                            {
                                // invoice
                                EuroPacket.SaleInvoice(billItem.Name, billItem.UnitPrice ?? 0, billItem.Quantity ?? 0, DecimalsDispPrice, DecimalsQuantity);
                                sum = sum + (billItem.UnitPrice ?? (billItem.Quantity ?? 0) * 0);
                            }
                            else
                            if (billItem.SpecificationSale == SaleItemTask.Normal)   // predaj
                            {
                                // Sales go out as command SalePLU with the item's department, VAT,
                                // PLU number and returnable-container flag; null price, quantity
                                // or PLU are sent as 0.
                                EuroPacket.SalePLU(billItem.Name, billItem.UnitText, billItem.Dpt, billItem.Dph.Value ?? 0, billItem.UnitPrice ?? 0, billItem.Quantity ?? 0, billItem.PLU ?? 0, DecimalsDispPrice, DecimalsQuantity, CommandType.SalePLU, billItem.ReturnableContainer);
                                sum += billItem.UnitPrice ?? (billItem.Quantity ?? 0) * 0;
                            }
                            else if (billItem.SpecificationSale == SaleItemTask.Storno || billItem.SpecificationSale == SaleItemTask.NegativeItem) // storno
                            {
                                // Storno and negative items are sent as RefundPLU with absolute
                                // price and quantity, so the command rather than the sign makes
                                // them a refund.
                                EuroPacket.SalePLU(billItem.Name, billItem.UnitText, billItem.Dpt, billItem.Dph.Value ?? 0, Math.Abs(billItem.UnitPrice ?? 0), Math.Abs(billItem.Quantity ?? 0), billItem.PLU ?? 0, DecimalsDispPrice, DecimalsQuantity, CommandType.RefundPLU, billItem.ReturnableContainer);
                                sum = sum - Math.Abs(billItem.UnitPrice ?? 0) * Math.Abs(billItem.Quantity ?? 0);
                            }
                        }
                    }
                }
                // All items have been sent at this point; payments follow.
                OnShowProgress(80);



                // Collects the total of the payments actually sent; PaymentBill adds each sent
                // amount to it.
                decimal roundingOfTheSentence = 0;
                // Set by PaymentBill when at least one payment was transmitted, and used below to
                // decide whether an explicit end of sale is sent.
                bool unlockCharging = false;

                if (!isSend)
                    return false;


                // --> odoslanie a tlac platby 
                foreach (Bill.Payment payment in bill.Payments)
                {
                    // Payments are sent in the bill's order; PaymentBill skips rounding,
                    // container, currency-less and non-positive entries.
                    PaymentBill(payment, ref roundingOfTheSentence, ref unlockCharging, bill);
                }

                // pre istotu pošlem end sale, tak je to dvakrát, ale pre istotu je to tam 
                // kvoli viacerým pokladniciam a protokolom
                if (unlockCharging == false)
                    SendEndSale();

                // chvilu pockam na spracovanie
                System.Threading.Thread.Sleep(Config.DelayAfterSale2);


                // Reading the new bill number needs protocol 409 or higher; older registers leave
                // bill.NewBillNo unset.
                if (EuroComm.CashOptions.CashInfo.ProtocolVersion >= 409)
                {
                    // The read is attempted while NotSupportedCommand155 is null or true.
                    if (NotSupportedCommand155 == null || NotSupportedCommand155 == true)
                    {
                        try
                        {
                            // načítaj NewBillNo
                            CashFiscalInfo info = euroPacket.EuroComm.ReadFiscalInfo();
                            // On success the register's last bill number becomes the bill's new
                            // number; a null result leaves it as it was.
                            if (info != null)
                                bill.NewBillNo = info.LastBillNo;
                            NotSupportedCommand155 = true;
                        }
                        catch (Exception ex)
                        {
                            // Error code 66 from the register is absorbed without reporting; other
                            // errors go to the global handler, and the sale is still reported as
                            // sent.
                            if (ex is CashCodeException && (ex as CashCodeException).Code == 66)
                            {
                                NotSupportedCommand155 = true;
                            }
                            else
                            {
                                GlobalGalviren.HandleException(ex);
                            }
                        }
                    }
                }

                return isSend;
            }
            finally
            {
                // Runs on success and on every exception above, so the port is closed after each
                // bill.
                PortOpen = false;
            }
        }

        /// <summary>
        /// Príznak pre necitanie fiskálnych informácií
        /// </summary>
        public bool? NotSupportedCommand155 { get; set; }


        private decimal ToCentRound(decimal number)
        {
            number *= 2;
            number = Round(number, 0);
            number /= 2;
            return number;
        }

        /// <summary>
        /// Matematicke zaokruhlenie cisla
        /// </summary>
        /// <param name="number"></param>
        /// <param name="decimals"></param>
        /// <returns></returns>
        public decimal Round(decimal number, int decimals)
        {
            // Uses Math.Pow on double to get 10^decimals, then converts to decimal for the rest of
            // the calculation.
            decimal us = (decimal)Math.Pow(10, decimals);
            decimal pressision = 0.5m / us;

            // Only values that are exact multiples of half a unit, which includes midpoints like
            // 3.495, are rounded by SqlDecimal.Round; Math.Round on decimal rounds midpoints to
            // even by default, so midpoints would otherwise round differently.
            if (((number / pressision) % 1) == 0)
                number = (decimal)(SqlDecimal.Round(new SqlDecimal(number), decimals));    // oprava chyby tym,ze ked je totalna cena napríklad 3.495, tak narozdiel od bežného zaokrúhlovania jej zaokruhli na 3.49, ale ukázalo by to  3.5, a movcovalo by to termaly
            else
                number = Math.Round(number, decimals);

            return number;
        }



        private void PaymentBill(Bill.Payment payment, ref decimal payed, ref bool wasSend, Bill bill)
        {
            // Rounding and returned-container entries are never sent as payments; they only take
            // part in the sum check in SendBill.
            if (payment.MediumOfPayment == MediumOfPayment.Rounding || payment.MediumOfPayment == MediumOfPayment.RetrunContainer)    // obal, zaokrúhlenie
                return;
            // A payment with no currency symbol is skipped without error.
            if (String.IsNullOrEmpty(payment.CurrencySymbol))
                return;
            // Zero and negative amounts are skipped, so change or refunds cannot be sent through
            // this path.
            if (payment.PaymentValue <= 0)
                return;


            // The primary currency is sent with the Basic currency command, any other symbol with
            // Second; the amount is scaled with the register's show-price precision, and the
            // bill's card number travels with every payment.
            EuroPacket.SendPaid(payment.MediumOfPayment, payment.PaymentValue, payment.CurrencySymbol == GlobalGalviren.PrimaryCurrencySymbol ? CurrencyCommand.Basic : CurrencyCommand.Second, bill.CreditCardNo, DecimalsShowPrice);

            // Only payments that passed the filters above reach this point, so both ref values
            // reflect what was actually sent.
            payed += payment.PaymentValue;
            wasSend = true;
        }



        #region  Ostatne vyuzitia eura

        /// <summary>
        /// vypnutie online komunikáciu
        /// </summary>
        /// <returns></returns>
        public bool EndOnLineCommunication()
        {
            try
            {
                // The port is closed afterwards by the finally block, like every other operation
                // here.
                EuroPacket.SendEndOnLineComm();
                return true;
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// dnevna uzavierka
        /// </summary>
        /// <returns></returns>
        public DayReportInfo DayReport()
        {
            // The day report is printed first; reading the report number and checking the journal
            // afterwards cannot undo it, so their failures only add information.
            try
            {
                DayReportInfo dayReportInfo = new DayReportInfo();

                EuroPacket.SendDayReport();

                // načítaj NewBillNo
                try
                {
                    // Failures while reading the report number are only reported, leaving ReportNo
                    // unset while the report still counts as printed.
                    EuroComm.ReloadCashInfo(false);
                    // Fiscal info holding the day report number exists only from protocol 409
                    // onward.
                    if (EuroComm.CashOptions.CashInfo.ProtocolVersion >= 409)
                    {
                        CashFiscalInfo info = euroPacket.EuroComm.ReadFiscalInfo();
                        if (info != null)
                            dayReportInfo.ReportNo = info.LastDayReportNo;
                    }
                }
                catch (Exception ex)
                {
                    GlobalGalviren.HandleException(ex);
                }

                // Set after the number read whether or not that read succeeded, because the report
                // itself was already sent without error.
                dayReportInfo.ReportPrinted = true;

                // kontrola journalu
                if (Config.ControlFreeJournal)
                {
                    try
                    {
                        // Pauses three seconds so the register has finished the report before the
                        // forced cash-info reload reads journal sizes.
                        Thread.Sleep(3000);

                        // The true argument forces a fresh read, so the journal sizes below are
                        // not taken from the cached values.
                        EuroPacket.EuroComm.ReloadCashInfo(true);
                        if (EuroComm.CashOptions.CashInfo.Journal)
                        {
                            double fullmem = EuroComm.CashOptions.CashInfo.JournalMemorySize;
                            // Percentage of free journal memory, truncated: 150 free of 1000 gives
                            // 15.
                            int percent = (int)(100 * (((double)EuroComm.CashOptions.CashInfo.FreeJournalMemorySize) / fullmem));

                            dayReportInfo.JournalStateInfo = new JournalStateInfo();
                            dayReportInfo.JournalStateInfo.BinaryMemoryState = percent;
                            // Below ControlFreeJournalTolerance the result carries a warning text;
                            // at or above it the report returns without text.
                            if (percent < Config.ControlFreeJournalTolerance)
                            {
                                dayReportInfo.RerortInfoText = string.Format("Pamäť žurnálu je takmer plná. Odporúčame Vám vyčítať ju (voľná pamäť: {0}%).", percent.ToString("0"));
                                dayReportInfo.ReportInfoType = TraceEventType.Warning;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        GlobalGalviren.HandleException(ex);
                        // A failed journal check is turned into a warning on the result, so
                        // DayReport still returns normally.
                        dayReportInfo.RerortInfoText = string.Format("Denná uzávierka bola vykonaná, ale pri zistení stavu žurnálu nastal problém: " + ex.Message, ex.Message);
                        dayReportInfo.ReportInfoType = TraceEventType.Warning;
                    }
                }
                return dayReportInfo;
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// mesacna uzavierka
        /// </summary>
        /// <returns></returns>
        public MonthReportInfo MonthReport()
        {
            try
            {
                MonthReportInfo monthReportInfo = new MonthReportInfo();
                // Only sending is checked; the result reports the month report as printed once the
                // send returns without throwing.
                EuroPacket.SendMonthReport();
                monthReportInfo.ReportPrinted = true;

                return monthReportInfo;
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// X reports
        /// </summary>
        /// <returns></returns>
        public bool XReport()
        {
            try
            {
                // x report
                EuroPacket.SendXReport();

                // kontrola volneho miesta v tlaciarni
                if (Config.ControlFreeJournal)
                {
                    // Same three-second pause and forced reload as in DayReport before the journal
                    // sizes are read.
                    Thread.Sleep(3000);
                    EuroPacket.EuroComm.ReloadCashInfo(true);
                    if (EuroComm.CashOptions.CashInfo.Journal)
                    {
                        double fullmem = EuroComm.CashOptions.CashInfo.JournalMemorySize;
                        int percent = (int)(100 * (((double)EuroComm.CashOptions.CashInfo.FreeJournalMemorySize) / fullmem));
                        if (percent < Config.ControlFreeJournalTolerance)
                        {
                            // Here a nearly full journal is raised as a warning exception with a
                            // balloon, so the caller gets an exception even though the X report
                            // was already printed.
                            throw new MessageException(string.Format("Pamäť žurnálu je takmer plná. Odporúčame Vám vyčítať ju (voľná pamäť: {0}%).", percent.ToString("0")), TraceEventType.Warning) { ShowBallon = true, EventTypeApp = TraceEventType.Warning };
                        }
                    }
                }
                return true;
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        ///  stav pamete
        /// </summary>
        /// <returns></returns>
        public JournalStateInfo GetJournalMemoryState()
        {
            try
            {
                JournalStateInfo returnInfo = new JournalStateInfo();

                // Forces a fresh read of cash info so the percentage reflects the register's
                // current journal.
                EuroPacket.EuroComm.ReloadCashInfo(true);
                if (!EuroComm.CashOptions.CashInfo.Journal)
                {
                    // Without a journal the result is returned with its default values and no
                    // message.
                    return returnInfo;
                }
                else
                {
                    double fullmem = EuroComm.CashOptions.CashInfo.JournalMemorySize;
                    // Free memory as a whole percentage, for example 40 free of 200 gives 20.
                    int percent = (int)(100 * (((double)EuroComm.CashOptions.CashInfo.FreeJournalMemorySize) / fullmem));

                    returnInfo.BinaryMemoryState = percent;


                    // Below the tolerance the message recommends reading the journal out;
                    // otherwise it just states the free percentage.
                    if (percent < Config.ControlFreeJournalTolerance)
                    {
                        returnInfo.Message = string.Format("Pamäť žurnálu je takmer plná. Odporúčame Vám vyčítať ju (voľná pamäť: {0}%).", percent.ToString("0"));
                        return returnInfo;
                    }
                    else
                    {
                        returnInfo.Message = string.Format("Voľná pamäť žurnálu: {0}%.", percent.ToString("0"));
                        return returnInfo;
                    }
                }
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// Vloženie hotovosti
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public CommandReturnInfo CashIn(decimal val, string text, MediumOfPayment? mop)
        {
            try
            {
                // First argument 0 selects cash in; the bilateral flag is 1 only for
                // CashBilateral, and a null payment medium sends 0; the amount is scaled with the
                // register's show-price precision.
                EuroPacket.CashInOut(0, "", text, 0, mop == MediumOfPayment.CashBilateral? 1 :0, val, DecimalsShowPrice);
                return new CommandReturnInfo();
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// Vyplatenie hotovosti
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public CommandReturnInfo CashOut(decimal val, string text, MediumOfPayment? mop)
        {
            try
            {
                // Same call as CashIn with 1 in the first argument, selecting cash out.
                EuroPacket.CashInOut(1, "", text, 0, mop == MediumOfPayment.CashBilateral ? 1 : 0, val, DecimalsShowPrice);
                return new CommandReturnInfo();
            }
            finally
            {
                PortOpen = false;
            }
        }



        /// <summary>
        /// konec sale
        /// </summary>
        /// <returns></returns>
        public bool SendEndSale()
        {
            try
            {
                // Waits the configured delay before ending the sale so the register has processed
                // the payments sent just before.
                Thread.Sleep(Config.DelayBeforeEndingSale);
                EuroPacket.SendEndSale();
                return true;
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// cita z tlaciarne plu kolekciu
        /// </summary>
        /// <param name="start"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public PLUCollection ReadPLU(int start, int length)
        {
            try
            {
                // Prices in the read PLUs are interpreted with both the display and the show
                // precision resolved above, so a precision mismatch can throw here before reading.
                return EuroPacket.ReadPLU(start, length, DecimalsDispPrice, DecimalsShowPrice);
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// cita PLU tovary
        /// </summary>
        /// <param name="start"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public SaledPLUCollection ReadReportPLU(int start, int length)
        {
            try
            {
                // Reads the PLU sales report for the given range using the same precision pair as
                // ReadPLU.
                return EuroPacket.ReadReportPLU(start, length, DecimalsDispPrice, DecimalsShowPrice);
            }
            finally
            {
                PortOpen = false;
            }
        }



        /// <summary>
        /// zapisuje do tlaciarne plu kolkeciu
        /// </summary>
        /// <param name="pluColl"></param>
        public void SendPLUWithQuantity(PLUCollection pluColl)
        {
            try
            {
                // Writes PLUs with their quantities, scaling prices with the resolved display and
                // show precisions.
                this.EuroPacket.SendPLUWithQuantity(pluColl, DecimalsDispPrice, DecimalsShowPrice);
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// vymaze do tlaciarne plu kolekciu
        /// </summary>
        /// <param name="pluColl">kolekcia</param>
        public void DeletePLU(PLUCollection pluColl)
        {
            try
            {
                // Deletion is done by overwriting: each PLU is given sale kind 0 and an empty
                // barcode and sent back, which also changes the caller's collection.
                foreach (PLU plu in pluColl)
                {
                    plu.Flag.SaleKind = 0;
                    plu.BarCode = "";
                }

                EuroPacket.SendPLUWithQuantity(pluColl, DecimalsDispPrice, DecimalsShowPrice);
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// spocita pocet PLU predaj
        /// </summary>
        /// <returns></returns>
        public int CountSaledPLU()
        {
            try
            {
                // Returns the count reported by the packet layer.
                return EuroPacket.CountSaledPLU();
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// cita predaj tovaru
        /// </summary>
        /// <returns></returns>
        public SaledPLUCollection ReadSaledPLUCollection()
        {
            try
            {
                return EuroPacket.ReadSaledPLU(DecimalsDispPrice, DecimalsShowPrice);
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// maze predaj plu tovary
        /// </summary>
        public void DeleteSaledPLU(bool printReport)
        {
            try
            {
                // Refreshes cached cash info first, so the packet layer's delete works with
                // current register data.
                EuroPacket.EuroComm.ReloadCashInfo(false);
                // When printReport is true the packet layer is asked to print a report along with
                // the delete.
                EuroPacket.DeleteSaledPLU(printReport);
            }
            finally
            {
                PortOpen = false;
            }
        }



        /// <summary>
        /// cita dlzku tlaciarny textu
        /// </summary>
        /// <returns></returns>
        public decimal LengthJournalText()
        {
            try
            {
                // Returns the length reported by the packet layer for the register's journal text.
                return EuroPacket.LengthJournalText();
            }
            finally
            {
                PortOpen = false;
            }
        }



        /// <summary>
        /// zapisuje jedonotky
        /// </summary>
        /// <param name="unit1"></param>
        /// <param name="unit2"></param>
        /// <param name="unit3"></param>
        /// <param name="unit4"></param>
        /// <param name="unit5"></param>
        /// <param name="unit6"></param>
        /// <param name="unit7"></param>
        /// <param name="unit8"></param>
        public void SendUnitItems(string unit1, string unit2, string unit3, string unit4, string unit5, string unit6, string unit7, string unit8)
        {
            try
            {
                // The eight unit texts are passed on in order without checks here.
                this.EuroPacket.SendUnitItems(unit1, unit2, unit3, unit4, unit5, unit6, unit7, unit8);
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// odoslanie odjelenia
        /// </summary>
        /// <param name="dptCollection"></param>
        /// <param name="decimalsPrice"></param>
        /// <param name="decimalsShowPrice"></param>
        public void SendDPTCollection(DPTCollection dptCollection, int decimalsPrice, int decimalsShowPrice)
        {
            try
            {
                // Unlike the other writes, the precisions come from the caller, not from the
                // Decimals properties, so no mismatch check is made.
                EuroPacket.SendDPT(dptCollection, decimalsPrice, decimalsShowPrice);
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// posle do pokldnice quick PLU kolekciu
        /// </summary>
        /// <param name="quickPLUCollection"></param>
        /// <param name="mergeExistQPLU">ak je tak sa pri odoslani nastavi originalnych hodnot</param>
        public void SendQuickPLU(QuickPLUCollection quickPLUCollection, bool mergeExistQPLU)
        {
            try
            {
                // porovná dve kolekcie, na základe toho, ci sa inicializovali prvky raz
                if (mergeExistQPLU)
                {
                    // ReadQuickPLU closes the port in its own finally, so this read finishes
                    // before the send below.
                    foreach (QuickPLU origQuickPlu in ReadQuickPLU())
                    {
                        bool isOk = false;

                        foreach (QuickPLU quickPlu in quickPLUCollection)
                        {
                            if (quickPlu.QuickPLUNumber == origQuickPlu.QuickPLUNumber)
                            {
                                // An entry with a non-empty key list replaces the register's one
                                // only if at least one key is not Empty or Empty2.
                                if (quickPlu.QuickPLUKeys.Count > 0)
                                {
                                    foreach (QuickPLUKey k in quickPlu.QuickPLUKeys)
                                    {
                                        switch (k)
                                        {
                                            case QuickPLUKey.Empty:
                                                // Empty and Empty2 keys go on to the next key
                                                // without counting as content.
                                                continue;
                                            case QuickPLUKey.Empty2:
                                                continue;
                                        }

                                        // The first real key marks the entry as replacing the
                                        // register's one and stops scanning its keys.
                                        isOk = true;

                                        break;
                                    }

                                    // Moves on to the next entry of the new collection; a later
                                    // entry with the same number can still set isOk.
                                    continue;
                                }
                                else
                                {
                                    // An entry with no keys at all also counts as replacing the
                                    // register's one.
                                    isOk = true;
                                }
                            }
                        }

                        if (isOk == false)
                            quickPLUCollection.Add(origQuickPlu);
                    }
                }

                // Sends the new entries together with any register entries kept by the merge.
                EuroPacket.SendQuickPLU(quickPLUCollection);
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// tlac textoveho žurnalu
        /// </summary> 
        public Journal ReadTextJournal(bool delete)
        {
            try
            {
                // With delete set, the packet layer is asked to delete the text journal as part of
                // the read.
                return EuroPacket.ReadTextJournal(delete);
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// maže binárný a voliteľne aj textový žurnál
        /// </summary>
        public void DeleteJournal(bool textJournal, bool binaryJournal)
        {
            try
            {
                // Each journal type is deleted only when its flag is true.
                EuroPacket.DeleteJournal(textJournal, binaryJournal);
            }
            finally
            {
                PortOpen = false;
            }
        }



        /// <summary>
        /// cita quickplu z pokladnice
        /// </summary>
        /// <returns></returns>
        public QuickPLUCollection ReadQuickPLU()
        {
            try
            {
                // Returns the register's quick-PLU table; SendQuickPLU uses it for merging.
                return EuroPacket.ReadQuickPLU();
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// test zariadenia
        /// </summary>
        /// <param name="situacion"></param>
        /// <returns></returns>
        public bool TestDevice(int situacion = 0)
        {
            try
            {
                SystemFlag _flag = null;

                // Delegates to the out overload and discards the system flags; that overload
                // closes the port too, so this finally closes it a second time.
                return TestDevice(out _flag);
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// test zariadenia
        /// </summary>
        /// <param name="receivedSystemFlags"></param>
        /// <returns></returns>
        public bool TestDevice(out SystemFlag receivedSystemFlags)
        {
            receivedSystemFlags = null;
            try
            {
                // A successful communication test returns the register's system flags; a failure
                // propagates as an exception, so false is never returned.
                receivedSystemFlags = EuroPacket.TestCommunication();

                return true;
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// opento zasuvku
        /// </summary>
        /// <returns></returns>
        public bool OpenCashDrawer()
        {
            try
            {
                // Returns true once the command is sent without an exception.
                EuroPacket.OpenCashDrawer();
                return true;
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// cita dph
        /// </summary>
        /// <returns></returns>
        public DPHCollection ReadDPH()
        {
            DPHCollection dphColl = null;
            try
            {
                // VAT values are read with the register's show-price precision.
                dphColl = EuroPacket.ReadDPH(DecimalsShowPrice);
                return dphColl;
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// zapisuje sady hodnot celkoveho DPH
        /// </summary>
        /// <param name="dphCollection"></param>
        public void SendDPH(DPHCollection dphCollection)
        {
        }


        /// <summary>
        /// Načítanie stavu pokldnice.
        /// </summary>
        /// <returns></returns>
        public SystemFlag ReadSystemFlag()
        {
            try
            {
                // Returns the flags read by the packet layer; the Decimals properties read their
                // register-side values from EuroPacket.SystemFlag.
                return EuroPacket.ReadSystemFlag();
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// uzávierka prevádzkarskeho dna
        /// </summary>
        /// <param name="report"></param>
        public void PrintIntervalReport(IntervalReport report)
        {
            try
            {
                // The interval report object is passed on to the packet layer unchanged.
                EuroPacket.PrintIntervalReport(report);
            }
            finally
            {
                PortOpen = false;
            }
        }


        /// <summary>
        /// posle data z GSM200 s komandom 200 pre testovanie vynucenia dph
        /// </summary>
        /// <param name="name">nazov</param>
        /// <param name="quantity">kvant, -kvant</param>
        /// <param name="price">cena s -/+</param>
        public void TestSale200(string name, decimal quantity, decimal price)
        {
            // Price becomes an integer in the register's smallest unit: 1.25 with 2 display
            // decimals becomes 125.
            price *= (decimal)Math.Pow(10.0, DecimalsDispPrice);

            List<int> bytes = new List<int>();
            // Frame layout: 14-character name, sale specification, command 200, price, quantity,
            // direction, checksum.
            bytes.AddRange(clsPacket.GetCashText(name, 14));
            bytes.Add((int)SaleSpecificationSale.Sale);     // specifikacia predaj
            bytes.Add((int)CommandType.SalePLU);            // 200 predaj

            bytes.AddRange(clsComm.GetWord(price));        // cena           

            // kvant ---------------------------  // predaj
            bool isRemove = quantity < 0;
            // Quantity is sent with four implied decimals: 1.5 becomes 15000; the sign is kept
            // separately in isRemove.
            quantity = Math.Abs(quantity) * 10000;
            // The two highest quantity bytes are taken by repeated division by 256 and the int
            // cast; the lower bytes come from GetWord below.
            bytes.Add((int)((quantity / 256 / 256 / 256 / 256 / 256) % 256));   // 6-    
            bytes.Add((int)((quantity / 256 / 256 / 256 / 256) % 256));  // 5-               
            bytes.AddRange(clsComm.GetWord(quantity));      // 3-4   

            // Direction byte: 1 for a negative quantity (removal), 2 for a sale.
            bytes.Add(isRemove ? 1 : 2); //  2

            // kont. sučet
            int y = 0;
            // Checksum is the XOR of every byte already in the frame and is appended as the last
            // byte.
            foreach (int b in bytes) { y = y ^ b; }
            bytes.Add(y);

            // Written straight to the port, bypassing the packet layer; the port is not closed
            // afterwards, unlike the other operations.
            EuroPacket.EuroComm.WriteToPort(bytes);
        }


        /// <summary>
        /// pre testovanie vynutenia dph
        /// </summary>
        public void TestEnd200()
        {
            // Twenty-six zero entries followed by two ReservedSirial999.Status markers, written
            // raw and with the port left open.
            List<int> bytes = new List<int>(new int[26]);
            bytes.Add((int)ReservedSirial999.Status);
            bytes.Add((int)ReservedSirial999.Status);
            EuroPacket.EuroComm.WriteToPort(bytes);
        }


        #endregion



        #region extended IDevice

        /// <summary>
        /// Pokladne číslo.
        /// </summary>
        public int CashNo
        {
            // Stored in the packet's configuration, like the other settings.
            get { return Config.CashNo; }
            set { Config.CashNo = value; }
        }

        /// <summary>
        /// Kontrolu či sú sériové porty rovnaké.
        /// </summary>
        public bool CheckPortIdentity(PortChangeEventArgs e)
        {
            // True when the event's COM port number equals the configured port.
            return Config.Port == e.COMPortNo;
        }

        /// <summary>
        /// Testuje Tlačiareň.
        /// </summary>
        /// <returns></returns>
        public bool TestPrinter()
        {
            return true;
        }

        /// <summary>
        /// Kopírovanie poslednej účtenky.
        /// </summary>
        /// <returns></returns>
        public bool CopyLastBill()
        {
            throw new MessageException("Funkcia nie je podporovaná.");
        }

        /// <summary>
        /// Vráti posledne číslo účtenky.
        /// </summary>
        /// <returns></returns>
        public int GetLastBillNo()
        {
            try
            {
                // Reads the whole system flag from the register just to return its LastBillNo.
                return EuroPacket.ReadSystemFlag().LastBillNo;
            }
            finally
            {
                PortOpen = false;
            }
        }

        /// <summary>
        /// Vráti pomocou STATUS či je zásuvka otvorená alebo zatvorená.
        /// </summary>
        /// <returns></returns>
        public bool IsDrawerOpened()
        {
            return false;
        }

        /// <summary>
        /// Nastavenie času.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public bool SetTime(DateTime dateTime)
        {
            throw new MessageException("Funkcia nie je podporovaná.");
        }

        public DeviceType DeviceType
        {
            get { return DeviceType.ElcomReg; }
        }

        public bool CopyLastDayReport()
        {
            return true;
        }

        public bool CopyLastMonthReport()
        {
            return true;
        }

        /// <summary>
        /// Tlac textu
        /// </summary>
        /// <param name="text">Stringový text</param>
        /// <returns></returns>
        public bool PrintFreeText(string text)
        {
            return false;
        }

        #endregion


        #region "CustomerDisplay"
        /// <summary>
        /// Zobrazenie motivu.
        /// </summary>
        public void DisplayRunDemo()
        {
            // Customer display calls go to the external devices selected by
            // Config.ExternDisplayCodes, not to the register's serial port.
            GlobalGalviren.DoOnExternalDevice(c => c.DisplayRunDemo(), Config.ExternDisplayCodes);
        }

        /// <summary>
        /// Zobrazí Text na ľubovolnej pozícií zákaznického displeja.
        /// </summary>
        /// <param name="position">Pozícia je od 1 - N (Závislá od modelu).</param>
        /// <param name="text">Zobrazený text.</param>
        public void DisplayText(int position, string text)
        {
            // Position and text are passed unchanged to each selected external display.
            GlobalGalviren.DoOnExternalDevice(c => c.DisplayText(position, text), Config.ExternDisplayCodes);
        }

        /// <summary>
        /// Vymaže Displej.
        /// </summary>
        public void DisplayClear()
        {
            GlobalGalviren.DoOnExternalDevice(c => c.DisplayClear(), Config.ExternDisplayCodes);
        }

        /// <summary>
        /// Zobrazí Tovar a Celkovú cenu na displeji.
        /// </summary>
        /// <param name="data">Zobrazené údaje.</param>
        public void DisplayData(DisplayData data)
        {
            // A null data object is ignored, so no external device is called.
            if (data == null)
                return;
            GlobalGalviren.DoOnExternalDevice(c => c.DisplayData(data), Config.ExternDisplayCodes);
        }
        #endregion


        /// <summary>
        /// zistuje, ci je zapnute testovacie okno
        /// </summary>
        /// <returns></returns>
        public bool GetTestModeState()
        {
            return false;
        }

        public void AffirmCurrentInspectionRequest()
        {
        }



        public void ExportJournalToExternDevice()
        {
            throw new MessageException("Funkcia nie je podporovaná.");
        }

        public void Dispose()
        {
            // Each link in the chain is checked, so disposing an instance whose packet was never
            // created does not throw.
            if (EuroPacket != null && EuroPacket.EuroComm != null && EuroPacket.EuroComm.SerialPort != null)
            {
                // Closes the port with false passed to ClosePort, unlike the parameterless close
                // used by PortOpen.
                EuroPacket.EuroComm.SerialPort.ClosePort(false);
            }
        }


        #region "IOuputDriver"

        public void InitDriver()
        {
        }

        public event DeviceState4.ChangeStateHandler ChangeState;
        #endregion
    }
}
