/*
 * Describes one department: a number, a name, a price and a flag object whose concrete layout
 * comes from the register options through CreateDPTFlag. GetDPT(int, clsComm) serializes it as
 * name, flag bytes and scaled price. The static GetDPT parses the same order back and consumes the
 * caller's list as it goes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Tools;

namespace Galviren.Devices.Euro
{
    [ProgId("Kelp.Galviren.EuroCashRegister.DPT")]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("6C56863F-CA09-3877-8C27-801F13143CA0")]
    public class DPT
    {
        public DPT(clsComm euroComm)
        {
            InitializeFlags(euroComm);
        }

        public DPT(int dptNumber, clsComm euroComm)
        {
            this.dptNumber = dptNumber;
            InitializeFlags(euroComm);
        }

        private void InitializeFlags(clsComm euroComm)
        {
            // Both constructors call this, so Flag is set after construction, and its byte count
            // decides how many flag bytes the static GetDPT reads.
            flag = euroComm.CashOptions.CreateDPTFlag();
        }

        private int dptNumber;
        private string name = "";
        private decimal price;
        private DPTFlag flag;
        // ReSharper disable once InconsistentNaming
        private decimal dph;
        public int DPTNumber
        {
            get { return dptNumber; }
            set { dptNumber = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value;}
        }

        public decimal Price
        {
            get { return price; }
            set { price = value; }
        }

        public DPTFlag Flag
        {
            get { return flag; }
            set { flag = value; }
        }

        public decimal DPH
        {
            get { return dph; }
            set { dph = value; }
        }

        internal List<int> GetDPT(int priceDecimals, clsComm euroComm)
        {
            try
            {
                List<int> result = new List<int>();
                result.AddRange(clsPacket.GetCashText(name, euroComm.CashOptions.LengthName));
                result.AddRange(flag.Data);
                // The price is sent as an integer in units of 10^-priceDecimals, so 1.5 with 2
                // decimals becomes 150. The range check runs on the scaled value before the
                // truncating cast.
                clsComm.CheckPozitiveIntRange(price * (decimal)Math.Pow(10, priceDecimals), String.Format("Cena tovarovej skupiny '{0}', DPT '{1}'", name, DPTNumber));
                int iPrice = (int)(price * (decimal) Math.Pow(10, priceDecimals));
                result.AddRange(clsComm.GetWord(iPrice));
                return result;
            }
            catch (Exception e)
            {
                // Any failure is rethrown with the department name and number appended, and the
                // original exception is kept as the inner one.
                throw new MessageException(e.Message + String.Format(" Problém nastal pri príprave tovarovej skupiny '{0}' (číslo DPT {1}).", name, DPTNumber), e);    
            }
        }

        internal static DPT GetDPT(List<int> data, int decimalsPrice, int dptNumber, clsComm euroComm)
        {
            DPT dpt = new DPT(dptNumber, euroComm);
            dpt.Name = clsPacket.GetCashString(data, 0, euroComm.CashOptions.LengthName);
            // RemoveRange changes the list passed in, so each later read starts at index 0 of what
            // remains. The price is read from the 4 bytes left after the name and flag.
            data.RemoveRange(0, euroComm.CashOptions.LengthName);
            dpt.flag.Data = data.GetRange(0, dpt.flag.Data.Count);
            data.RemoveRange(0, dpt.flag.Data.Count);
            dpt.price = (decimal)clsComm.GetDouble(data, 0, 4) / (int)Math.Pow(10, decimalsPrice);
            return dpt;
        }
    }
}
