/*
 * Kinds of document: a bill, a day report or a month report.
 */
namespace Galviren
{
    public enum DocumentType
    {
        Bill = 1,
        DayReport = 2,
        MonthReport = 2
    }
}
