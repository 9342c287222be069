/*
 * Enumerations and COM interfaces shared by the Euro cash-register drivers: command and key codes,
 * register model numbers, value kinds, and the flag sets of departments and PLUs. Every enum
 * member has an explicit number, so reordering members changes no value. Several types are marked
 * ComVisible(false), while IEvents, DPTFlag and PLUFlag are exposed to COM with fixed interface
 * kinds. CashType is the value Factory reads to choose between the EuroEKasa and EuroCash drivers.
 */
using Galviren.Models.Devices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Galviren.Devices.Euro
{
    [ComVisible(false)]
    public enum CommandType
    {
        SalePLU = 1,
        RefundPLU = 2,
        EndSale = 3,
        EndOnLineComm = 4,
        Paid = 5,
        StornoPLU = 6
    }

    /// <summary>
    /// Bytes of the GSM200 test frames (EuroCash.TestSale200/TestEnd200), as in the Euro2000M frames of clsPacket:
    /// the DPT byte of an item (0x60 + DPT 1) and the end-of-receipt byte.
    /// </summary>
    [ComVisible(false)]
    public enum SaleSpecificationSale
    {
        Sale = 0x61
    }

    [ComVisible(false)]
    public enum ReservedSirial999
    {
        Status = 3
    }

    [ComVisible(false)]
    public enum CurrencyCommand
    {
        Basic = 0,
        Second = 1,
        None = 3
    }

    /// <summary>
    /// Each Description holds a Slovak label for the command. Among the values shown, every read or
    /// query command (the Read members and JournalSize) is 128 or higher, and every programming,
    /// deleting, report or drawer command is below 128.
    /// </summary>
    [ComVisible(false)]
    public enum Commnad
    {
        [Description("Neznámy príkaz")]
        None = 0,

        [Description("Online predaj")]
        OnLine = 18,
        
        [Description("Denná Z uzávierka")]
        DayReport = 13,
        
        [Description("Mesačná M uzávierka")]
        MonthReport = 14,
        
        [Description("Nastavenie kurzu sekundárenej meny")]
        SecondaryCurse = 17,
        
        [Description("Čítanie PLU")]
        ReadPLU = 157,
        
        /// <summary>
        /// SetPLUWithoutQuantity (29) and SetPLUWithQuantity (30) share the same Description text,
        /// trailing space included, so that label alone does not tell them apart.
        /// </summary>
        [Description("Posielanie PLU ")]
        SetPLUWithoutQuantity = 29,
        
        [Description("Posielanie PLU ")]
        SetPLUWithQuantity = 30,
        
        [Description("Zistenie počtu PLU s nenulovým obratom")]
        ReadCountSaledPLU = 152,
        
        [Description("Čítanie denného predaja")]
        ReadSaledPLU = 159,
        
        [Description("Čítanie správy PLU")]
        ReadReportPLU = 158,
        
        [Description("Vymazanie denného predaja")]
        DeleteSaledPLU = 12,
        
        [Description("Zistenie dĺžky žurnálu")]
        JournalSize = 164,
        
        [Description("Čítanie žurnálu")]
        ReadTextJournal = 162,
        
        [Description("Čítanie a mazanie žurnálu")]
        ReadAndDeleteTextJournal = 163,
        
        [Description("Vymazanie textového žurnálu")]
        DeleteTextJournal = 35,
        
        [Description("Vymazanie binárneho žurnálu")]
        DeleteBinaryJournal = 33,
        
        [Description("Programovanie predajných jednotiek")]
        SendUnitItem = 16,
        
        [Description("Programovanie tovarových skupín")]
        SendDPT = 4,
        
        [Description("Programovanie programovateľných kláves")]
        SendQuickPLU = 46,
        
        [Description("Čítanie programovateľných kláves")]
        ReadQuickPLU = 174,
        
        [Description("Čítanie daňových hladín")]
        ReadDPH = 133,
        
        [Description("Programovanie daňových hladín")]
        SendDPH = 5,
        
        [Description("Čítanie systémových príznakov")]
        ReadSystemFlag = 129,
        
        [Description("Čítanie merných jednotiek")]
        ReadUnitItems = 144,
        
        [Description("Čítanie parametrov pokladne")]
        ReadInfo = 255,
        
        [Description("Otvorenie pokladničnej zásuvky")]
        OpenCashDrawer = 65,
        
        [Description("Tlač intervalovej uzávierky")]
        PrintIntervalReport = 66,
        
        [Description("Vklad/výber z pokladničnej zásuvky")]
        CashInOut = 67,
        
        [Description("Čítanie fiškálnych informácií")]
        ReadFiscalInfo = 155
    }

    /// <summary>
    /// Key0..Key9 run from 48 to 57 with no gaps, so Key0 + n is the key for digit n (Key0 + 7 = 55
    /// = Key7). Empty and Empty2 are two distinct values, 0 and 195.
    /// </summary>
    public enum QuickPLUKey
    {
        Empty = 0,
        Empty2 = 195,
        Key0 = 48,
        Key1 = 49,
        Key2 = 50,
        Key3 = 51,
        Key4 = 52,
        Key5 = 53,
        Key6 = 54,
        Key7 = 55,
        Key8 = 56,
        Key9 = 57,
        Key00 = 111,
        Decimal = 106,
        DTP = 79,
        /// <summary>
        /// DPT1..DPT8 are 97..104 in steps of one, but DPT9 and DPT10 jump to 196 and 197. So DPT1
        /// + (n - 1) gives the right key only up to n = 8; for n = 9 it yields 105, which is Price.
        /// </summary>
        DPT1 = 97,
        DPT2 = 98,
        DPT3 = 99,
        DPT4 = 100,
        DPT5 = 101,
        DPT6 = 102,
        DPT7 = 103,
        DPT8 = 104,
        DPT9 = 196,
        DPT10 = 197,
        Clear = 122,
        Repair = 110,
        EAN = 121,
        Scales = 108,
        Drawer = 118,
        Feed = 117,
        Multiply = 120,
        Price = 105,
        PLU = 112,
        Mode = 77,
        Kredit = 107,
        Check = 115,
        Subtotal = 109,
        Total = 116,
        Refund = 114,
        PaidOut = 44,
        ReceivedOnAccount = 46,
        Password = 113,
        Receipt = 89,
        Duplicate = 88,
        Discount = 45,
        Addon = 61,
        Question = 39,
        Calculator = 198
    }


    /// <summary>
    /// Late-bound COM clients call these methods by DispId, so the numbers 1 to 3 must stay fixed
    /// even if the methods are renamed or reordered.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IEvents
    {
        [DispId(1)]
        bool ProgressEvent(int i, int count, string text);
        [DispId(2)]
        void ProgressStartEvent();
        [DispId(3)]
        void ProgressStopEvent();
    }



    /// <summary>
    /// Declared without an access modifier, so it is internal to this assembly; each member's
    /// number equals the version in its name.
    /// </summary>
    [Guid("BBA3256D-ECEC-3BD6-A37B-D49B9BE349EB")]
    enum ProtocolVersion
    {
        Version409 = 409,
        Version410 = 410
    }



    [ComVisible(false)]
    internal enum CashValueType
    {
        None = 0,
        String = 1,
        BCD = 2,
        Word = 3,
        DWord = 4,
        Double = 5,
        Byte = 6,
        Flag = 7
    }

    /// <summary>
    /// Older models use 14..22. The 100xx members use the same numbers as in CashType, and each
    /// 110xx member is its 100xx counterpart plus 1000 (EuroF50CashE 11003 = EuroF50Cash 10003 +
    /// 1000). EuroF80BE (11004) is the exception, with no 10004 counterpart.
    /// </summary>
    [ComVisible(false)]
    public enum CashShortType
    {
        Unknown = 0,
        EuroF2100 = 14,
        EuroF100 = 15,
        EuroF200 = 16,
        EuroF2000TAlpha = 17,
        EuroF2000TEAlpha = 18,
        EuroF500THandy = 19,
        EuroF500TEHandy = 20,
        EuroF500TXHandy = 21,
        EuroF500FP = 22,

        EuroF50Mini = 10001,
        EuroF150Flexy = 10002,
        EuroF50Cash = 10003,


        EuroF50MiniE = 11001,
        EuroF150FlexyE = 11002,
        EuroF50CashE = 11003,
        EuroF80BE = 11004
    }

    /// <summary>
    /// Factory picks EuroEKasa for any value above 10000 and EuroCash otherwise. So EuroF80BE
    /// (11004) and also EuroF50Mini (10001) go to EuroEKasa, while EuroF2000T (75) and None (0) go
    /// to EuroCash. Only the four 110xx members are Browsable(true).
    /// </summary>
    [Guid("22F3256D-ECEC-3BD6-A37B-D49C9BE349EC")]
    public enum CashType
    {
        [Description("Nezvolené")]
        None = 0,

        [Description("Euro 50 Mini/Medi/Smart eKasa")]
        [Browsable(true)]
        EuroF50MiniE = 11001,

        [Description("Euro 150 / 155 Flexy eKasa")]
        [Browsable(true)]
        EuroF150FlexyE = 11002,

        [Description("Euro 50 Cash eKasa")]
        [Browsable(true)]
        EuroF50CashE = 11003,

        [Description("Euro 80B eKasa")]
        [Browsable(true)]
        EuroF80BE = 11004,

        [Description("Euro 50 Mini/Medi/Smart")]
        [Browsable(false)]
        EuroF50Mini = 10001,

        [Description("Euro 50 Medi")]
        [Browsable(false)]
        EuroF50Medi = 10011,

        [Description("Euro 50 Smart")]
        [Browsable(false)]
        EuroF50Smart = 10021,

        [Description("Euro 150 Flexy")]
        [Browsable(false)]
        EuroF150Flexy = 10002,

        [Description("Euro 50 Cash")]
        [Browsable(false)]
        EuroF50Cash = 10003,

        /// <summary>
        /// The older models here use 67..80, not the 14..22 that CashShortType gives them.
        /// Converting between the two enums by number therefore matches only for the 100xx and
        /// 110xx members; EuroF500THandy is 77 here but 19 there.
        /// </summary>
        [Description("Euro 100T F")]
        [Browsable(false)]
        EuroF100T = 67,

        [Description("Euro 200TE F")]
        [Browsable(false)]
        EuroF200TE = 70,

        [Description("Euro 200TX F")]
        [Browsable(false)]
        EuroF200TX = 71,

        [Description("Euro 2100TE F")]
        [Browsable(false)]
        EuroF2100TE = 72,

        [Description("Euro 2000T F")]
        [Browsable(false)]
        EuroF2000T = 75,

        [Description("Euro 2000TE F")]
        [Browsable(false)]
        EuroF2000TE = 76,

        [Description("Euro 500T Handy F")]
        [Browsable(false)]
        EuroF500THandy = 77,

        [Description("Euro 500TE Handy F")]
        [Browsable(false)]
        EuroF500TEHandy = 78,

        [Description("Euro 500TX Handy F")]
        [Browsable(false)]
        EuroF500TXHandy = 79,

        [Description("Euro 500 FP F")]
        [Browsable(false)]
        EuroF500FP = 80,

        // Older names that ConfigRegElcom.CashType turns into the models above; their stored numbers are not known.
        [Browsable(false)]
        EuroF2100TE_UNDEF = 90,
        [Browsable(false)]
        EuroF2100TE_v2_55 = 91,
        [Browsable(false)]
        EuroF100T_FISCAL = 92,
        [Browsable(false)]
        EuroF200TX_FISCALOP2 = 93,
        [Browsable(false)]
        EuroF200TE_FISCALOP2 = 94,
        [Browsable(false)]
        EuroF2100TE_v2 = 95,
        [Browsable(false)]
        EuroF200TX_v2 = 96
    }





    /// <summary>
    /// A dual COM interface. Data is a generic List and is hidden with ComVisible(false), since
    /// generic types cannot be exposed to COM, so COM clients see only the typed properties.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface DPTFlag
    {
        [ComVisible(false)]
        List<int> Data { get; set; }
        int DPH { get; set; }
        bool SaleUnderStock { get; set; }
        bool SaleOneItemOnly { get; set; }
        int SaleKind { get; set; }
        int PriceLimit { get; set; }
    }
    /// <summary>
    /// Also dual. Because it extends ICloneable, every implementation must provide Clone, and like
    /// DPTFlag it hides its generic Data list from COM.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface PLUFlag : ICloneable
    {
        [ComVisible(false)]
        List<int> Data { get; set; }
        bool DescriptivePLU { get; set; }
        bool SaleOneItemOnly { get; set; }
        bool PrintQuantityByReport { get; set; }
        bool SaleUnderStock { get; set; }
        bool FragmentaryQuantity { get; set; }
        int UnitItem { get; set; }
        int DPT { get; set; }
        int DPH { get; set; }
        int JoinPLU { get; set; }
        int SaleKind { get; set; }
        int PriceLimit { get; set; }
        bool ReturnableContainer { get; set; }
        int SpecReg { get; set; }
    }
}
