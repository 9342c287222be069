/*
 * Models one programmable quick key: a number, a name of up to 10 characters and an ordered list
 * of key codes. GetData turns it into a fixed 26-byte record of 10 name bytes and 16 key bytes,
 * translating the keys Empty, Question and Calculator to register codes. GetQuickPLU reads such a
 * record back and maps register codes to QuickPLUKey values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Tools;

namespace Galviren.Devices.Euro
{
    [ProgId("Kelp.Galviren.EuroCashRegister.QuickPLU")]
    [Guid("0C32EA7B-22DD-385C-9592-26412EB348A9")]
    [ClassInterface(ClassInterfaceType.None)]
    public class QuickPLU
    {
        public QuickPLU()
        {
        }

        public QuickPLU(int quickPLUNumber)
        {
            QuickPLUNumber = quickPLUNumber;
        }
        // ReSharper disable once InconsistentNaming
        private int quickPLUNumber;
        private string name = "";
        private QuickPLUKeyCollection quickPLUKeyCollection = new QuickPLUKeyCollection();

        public string Name
        {
            get { return name; }
            set { name = value;}
        }

        public int QuickPLUNumber
        {
            get { return quickPLUNumber; }
            set { quickPLUNumber = value; }
        }

        public QuickPLUKeyCollection QuickPLUKeys
        {
            get { return quickPLUKeyCollection; }
            set { quickPLUKeyCollection = value; }
        }
        public int CountQuickPLUKeys
        {
            get { return quickPLUKeyCollection.Count; }
        }

        public void AddQuickPLUKey(string quickPLUKey)
        {
            // Enum.IsDefined matches the name exactly, case included. So "Question" is accepted,
            // but "question" throws even though Parse is called case-insensitive.
            if (Enum.IsDefined(typeof(QuickPLUKey), quickPLUKey))
                quickPLUKeyCollection.Add((QuickPLUKey)Enum.Parse(typeof(QuickPLUKey), quickPLUKey, true));
            else
                throw new MessageException("Neznámy kód '" + quickPLUKey + "' programovateľnej klávesy '" + name + "'.");
        }

        [ComVisible(false)]
        public void AddQuickPLUKey(QuickPLUKey quickPLUKey)
        {
            quickPLUKeyCollection.Add(quickPLUKey);
        }

        public void ClearQuickPLUKeys()
        {
            quickPLUKeyCollection.Clear();
            
        }

        internal static QuickPLU GetQuickPLU(CashType cashType, List<int> data, int qPluNo)
        {
            QuickPLU result = new QuickPLU(qPluNo);
            const int nameLenght = 10;
            result.Name = clsPacket.GetCashString(data, 0, nameLenght);
            // Removes the name from the list passed in, and every remaining byte becomes a key,
            // Empty slots included. A 26-byte record from GetCollection therefore yields 16 keys.
            data.RemoveRange(0, 10);
            foreach (int qPLUKeyNo in data)
            {
                result.AddQuickPLUKey(GetQuickPLUKeyNo(qPLUKeyNo));
            }
            return result;
        }

        internal List<int> GetData(clsComm euroComm)
        {
            const int qPLULength = 26;
            const int nameLenght = 10;
            QuickPLUKey pLUKeyEmpty = QuickPLUKey.Empty;
            List<int> result = new List<int>();
            result.AddRange(clsPacket.GetCashText(name, nameLenght));
            // Fills exactly 16 key slots: keys beyond the sixteenth are not sent, and missing ones
            // are sent as Empty, which maps to 0.
            for (int i = 0; i < qPLULength - nameLenght; i++)
            {
                QuickPLUKey quickPLUKey = pLUKeyEmpty;
                if (i < quickPLUKeyCollection.Count) quickPLUKey = quickPLUKeyCollection[i];
                result.Add(GetQuickPLUKeyNo(quickPLUKey, euroComm));
            }
            return result;
        }
        private int GetQuickPLUKeyNo(QuickPLUKey quickPLUKey, clsComm euroComm)
        {
            const int code1 = (int) QuickPLUKey.Empty;
            const int code2 = (int)QuickPLUKey.Question;
            const int code3 = (int)QuickPLUKey.Calculator;
            const int code3sale = 198;
            if (code1 == (int) quickPLUKey) return 0;
            if (code2 == (int) quickPLUKey) return 64;
            if (code3 == (int)quickPLUKey)
            {
                // Calculator has a register code only on EuroF2100TE; on any other type, GetData
                // fails with this exception.
                if (euroComm.CashType == CashType.EuroF2100TE) return code3sale;
                throw new MessageException("Programovateľná PLU klávesa ('" + name + "') neumožňuje možnosť použiť tlačidlo 'Kalkulačka'.");
            }
            // Every other key is sent as its own enum value.
            return (int)quickPLUKey;
        }

        private static QuickPLUKey GetQuickPLUKeyNo(int quickPLUKey)
        {
            // ReSharper disable once SwitchStatementMissingSomeCases
            switch (quickPLUKey)
            {
                case 0x00:
                    return QuickPLUKey.Empty;
                case 0xC3:
                    return QuickPLUKey.Empty;
                case 0x40:
                    return QuickPLUKey.Question;
                case 0x27:
                    return QuickPLUKey.Question;
                case 0xC6:
                    return QuickPLUKey.Calculator;
                default:
                    return (QuickPLUKey) quickPLUKey;
            }
        }
    }
    
}
