/*
 * Holds one VAT level of the register: an index from 0 to 7, a name of at most 10 characters, a
 * rate, and day and month sales totals. Only parsing a received record fills the totals. GetDPH()
 * packs the name and rate into the bytes sent to the register. The static GetDPH builds an
 * instance from one received record, and DPHCollection.GetCollection calls it once per record.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Tools;

namespace Galviren.Devices.Euro
{
    [Guid("EF574122-E932-3A8C-8040-1F3253E6FD4F")]
    [ProgId("Kelp.Galviren.EuroCashRegister.DPH")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DPH
    {
        private decimal dphVal;
        private int dphIndex;
        private string name;
        private decimal dayNetto;
        private decimal monthNetto;
        private decimal monthSale;
        private decimal daySale;

        public DPH()
        {
        }

        /// <summary>
        /// The index goes through the validating setter, and the rate is set to DisabledDPHValue
        /// under a fixed name.
        /// </summary>
        public DPH(int index)
        {
            DphIndex = index;
            Name = "DPH---";
            DphVal = DisabledDPHValue;          
        }

        public DPH(int index, string name, decimal dphVal)
        {
            DphIndex = index;
            Name = name;
            DphVal = dphVal;
        }

        public const decimal DisabledDPHValue = 100;
        public decimal DphVal
        {
            get { return dphVal; }
            set { dphVal = value; }
        }


        /// <summary>
        /// Nastavenie poradového čísla (indextu) hladiny DPH.
        /// </summary>
        /// <value>Poradové číslo (index) hladiny DPH.</value>
        public int DphIndex
        {
            get { return dphIndex; }
            set
            {
                if (value < 0 || value > 7) throw new MessageException(String.Format("Index hladiny DPH '{0}' musí byť v rozmedzí 0 až 7.", value));
                dphIndex = value;
            }
        }
        public const decimal InvoiceDPHValue = 655.35M;
        public string Name
        {
            get { return name; }
            set
            {
                // A null value throws NullReferenceException here, because Length is read before
                // any range check.
                if (value.Length > 10) throw new MessageException(String.Format("Popis hladiny DPH '{0}' nesmie byť väčší, ako 10 znakov.", value));
                name= value;
            }
        }

        public decimal DayNetto
        {
            get { return dayNetto; }
        }
        public decimal MonthNetto
        {
            get { return monthNetto; }
        }

        public decimal MonthSale
        {
            get { return monthSale; }
        }

        public decimal DaySale
        {
            get { return daySale; }
        }

        internal List<int> GetDPH()
        {
            List<int> result = new List<int>();
            // The name is written as a cash text field of width 10, and two bytes of the rate
            // follow it.
            result.AddRange(clsPacket.GetCashText(name, 10));
            // The rate is sent in hundredths, and the int cast truncates it: 20 gives 2000, while
            // 19.999 gives 1999. GetByte then takes part 0 and part 1 of that number.
            result.Add(clsComm.GetByte((decimal)(int)(dphVal * 100M), 0));
            result.Add(clsComm.GetByte((decimal)(int)(dphVal * 100M), 1));
            return result;
        }

        internal static DPH GetDPH(List<int> data, int dphNo, int decimalsShowPrice)
        {
            // Fields are set directly, so the index and name checks in the setters do not run.
            // Bytes 0–9 hold the name and bytes 10–11 the rate in hundredths. Bytes 12–19 hold the
            // day sale and bytes 20–27 the day net, both scaled by decimalsShowPrice, so raw 12345
            // with 2 decimals gives 123.45. The month totals stay zero.
            DPH dph = new DPH
            {
                name = clsPacket.GetCashString(data, 0, 10),
                dphIndex = dphNo,
                dphVal = (decimal)clsComm.GetDouble(data, 10, 2) / (decimal)Math.Pow(10, 2),
                daySale = (decimal)clsComm.GetDouble8(data, 12) / (decimal)(int)Math.Pow(10, decimalsShowPrice),
                dayNetto = (decimal)clsComm.GetDouble8(data, 20) / (decimal)(int)Math.Pow(10, decimalsShowPrice),
            };
            return dph;
        }

        public override string ToString()
        {
            return base.ToString() + " {DpnIndex:" + dphIndex + ",Name:" + name + ",DPH:" + DphVal + "}";
        }
    }
}
