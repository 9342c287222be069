/*
 * Keeps one static store list shared by all callers and appends a placeholder entry to it. A null
 * or empty list, or one holding only "none" entries, gets a "none" entry carrying the read-stores
 * text; a list with a real store gets a "clear" entry instead. The list given to SetList is stored
 * and changed in place.
 */
using Galviren.Devices.PayTeya.Models;
using Galviren.Devices.PayTeya.Properties;
using System.Collections.Generic;
using System.Linq;

namespace Galviren.Devices.PayTeya
{
    public class StoreListService
    {
        private static List<TeyaRetrieveStoreResponse.Store> list;

        public static void SetList(List<TeyaRetrieveStoreResponse.Store> terminals)
        {
            list = terminals;

            AddActionToList();
        }

        private static void AddActionToList()
        {
            // True when the list is null, empty, or every entry has Id "none".
            if (!(list?.Any(e => e.Id != "none") ?? false))
            {
                list ??= [];

                // Checking first keeps repeated calls from adding a second placeholder.
                var noTerminalSelected = list?.Where(e => e.Id == "none").FirstOrDefault();

                if (noTerminalSelected == null)
                    list?.Add(new TeyaRetrieveStoreResponse.Store() { Name = PayTeyaResources.PayTeyaStoreListRead, Id = "none" });
            }
            else
            {

                var clearTerminalSelected = list?.Where(e => e.Id == "clear").FirstOrDefault();

                if (clearTerminalSelected == null)
                    list?.Add(new TeyaRetrieveStoreResponse.Store() { Name = PayTeyaResources.PayTeyaStoreListClear, Id = "clear" });
            }
        }

        public static IEnumerable<TeyaRetrieveStoreResponse.Store> GetAll()
        {
            // The check runs again here, so GetAll before SetList returns a new list holding only
            // the "none" entry.
            AddActionToList();

            return list;
        }
    }
}
