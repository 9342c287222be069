/*
 * Core cash register contract covering the drawer, bills, X, day and month reports, copies, clock,
 * free text, cash in and out, the journal and inspection requests. Many methods return bool. The
 * day and month reports and the cash movements return info objects, while journal export, interval
 * report printing and inspection confirmation return nothing. CashIn and CashOut take a nullable
 * MediumOfPayment, so a caller may pass null for it.
 */
using System;
using System.Runtime.InteropServices;

namespace Galviren.Classes
{
    [ComVisible(false)]
    public interface ICash
    {
        bool OpenCashDrawer();

        bool SendBill(Bill bill);

        bool XReport();

        DayReportInfo DayReport();

        MonthReportInfo MonthReport();

        bool TestPrinter();

        int GetLastBillNo();

        bool IsDrawerOpened();

        bool CopyLastBill();

        bool SetTime(DateTime dateTime);

        bool CopyLastDayReport();

        bool CopyLastMonthReport();

        bool PrintFreeText(string text);

        CommandReturnInfo CashIn(decimal val, string text, MediumOfPayment? mop);

        CommandReturnInfo CashOut(decimal val, string text, MediumOfPayment? mop);

        JournalStateInfo GetJournalMemoryState();

        void ExportJournalToExternDevice();

        void PrintIntervalReport(IntervalReport report);

        void AffirmCurrentInspectionRequest();

        bool GetTestModeState();
    }
}
