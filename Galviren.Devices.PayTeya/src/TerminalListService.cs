/*
 * Keeps one process-wide terminal list for selection and adds an action entry to it. That entry is
 * a "none" placeholder while no real terminal is known, and a "clear" entry once one is. SetList
 * and GetAll both run this step, and it looks for an existing entry first, so repeated calls add
 * no duplicates.
 */
using Galviren.Devices.PayTeya.Properties;
using System.Collections.Generic;
using System.Linq;
using Galviren.Devices.PayTeya.Models;

namespace Galviren.Devices.PayTeya
{
    public class TerminalListService
    {
        private static List<TeyaRetrieveTerminalResponse.Terminal> list;

        public static void SetList(List<TeyaRetrieveTerminalResponse.Terminal> terminals)
        {
            // The caller's list is stored by reference, so the action entry is added to that same
            // list object.
            list = terminals;
            AddActionToList();
        }
        
        public static IEnumerable<TeyaRetrieveTerminalResponse.Terminal> GetAll()
        {
            AddActionToList();
            return list;
        }

        private static void AddActionToList()
        {
            // True when the list is null, empty or holds only the placeholder. SetList([A, B])
            // yields [A, B, clear], and SetList(null) yields [none].
            if(!(list?.Any(e => e.TerminalId != "none") ?? false))
            {
                list ??= new List<TeyaRetrieveTerminalResponse.Terminal>();
                if(list?.Where(e => e.TerminalId == "none").FirstOrDefault() == null)
                {
                    list.Add(new TeyaRetrieveTerminalResponse.Terminal() { TerminalName = PayTeyaResources.PayTeyaTerminalListRead, TerminalId = "none" });
                }
            }
            else
            {
                if (list?.Where(e => e.TerminalId == "clear").FirstOrDefault() == null)
                {
                    list?.Add(new TeyaRetrieveTerminalResponse.Terminal() { TerminalName = PayTeyaResources.PayTeyaTerminalListClear, TerminalId = "clear" });
                }
            }
        }
    }
}
