/*
 * Reprints a stored document chosen by DocumentType, date and bill number, in a contract separate
 * from ICash.
 */
using System;
using System.Runtime.InteropServices;

namespace Galviren.Classes
{
    [ComVisible(false)]
    public interface ICashCopyPrinter
    {
        bool PrintCopyDocument(DocumentType documentType, DateTime date, int billNo);
    }
}
