/*
 * Keeps the active country in the current client session and derives country-specific behaviour
 * from it. SetCurrentCountry stores the country code together with a folder code used in paths.
 * MatchCountry chooses between the Slovak and Czech branches, and AllowedOperation allows or
 * refuses operations by country. Because both values are stored through ClientStorage, different
 * client ids can hold different countries. The resource helpers read localized strings either from
 * the project's own resources or, through reflection, from any type that exposes a static
 * ResourceManager property.
 */
using System;
using System.Text;

namespace Galviren.Core
{
    public class Country
    {
        /// <summary>
        /// Kód krajiny použitý ako priečinok pre resources, modules a licences:
        /// </summary>
        public static string CodeForPaths
        {
            get
            {
                // The trailing ?? also turns an explicitly stored null into an empty string.
                return ClientStorage.GetItem("CodeForPaths", () => "") ?? "";
            }
            set
            {
                ClientStorage.SetItem("CodeForPaths", value);
            }
        }

        public static CountryCode CurrentCountry
        {
            get
            {
                // When nothing is stored yet, the first read seeds the session with SK.
                return ClientStorage.GetItem("CurrentCountry", () => CountryCode.SK);
            }
            set
            {
                ClientStorage.SetItem("CurrentCountry", value);
            }
        }

        public static bool IsCZ => CurrentCountry == CountryCode.CZ;

        public static bool IsSK => CurrentCountry == CountryCode.SK;

        public static void SetCurrentCountry(CountryCode country)
        {
            // CurrentCountry is written before the switch, so an unsupported code is still stored
            // when the method throws, and CodeForPaths keeps its previous value.
            CurrentCountry = country;
            switch (country)
            {
                case CountryCode.SK:
                    // SK maps to an empty folder code and CZ maps to "CZ"; this pair must stay in
                    // step with CurrentCountry.
                    CodeForPaths = "";
                    break;
                case CountryCode.CZ:
                    CodeForPaths = "CZ";
                    break;
                default:
                    throw new Exception($"Not supported country.");
            }
        }

        #region MatchCountry

        public static void MatchCountry(Action sk, Action cz)
        {
            // A country other than SK or CZ runs neither action.
            switch (CurrentCountry)
            {
                case CountryCode.SK:
                    {
                        sk?.Invoke();
                        break;
                    }
                case CountryCode.CZ:
                    {
                        cz?.Invoke();
                        break;
                    }
            }
        }

        public static T MatchCountry<T>(Func<T> sk, Func<T> cz)
        {
            // Unlike the Action overload, every country other than SK takes the cz branch. A null
            // delegate yields default(T).
            switch (CurrentCountry)
            {
                case CountryCode.SK:
                    {
                        return sk != null ? sk() : default(T);
                    }
                default:
                    {
                        return cz != null ? cz() : default(T);
                    }
            }
        }

        public static T MatchCountry<T>(T sk, T cz)
        {
            // Uses the same split of SK against every other country as the Func overload, but both
            // values are evaluated before the call.
            switch (CurrentCountry)
            {
                case CountryCode.SK:
                    {
                        return sk;
                    }
                default:
                    {
                        return cz;
                    }
            }
        }

        #endregion MatchCountry

        #region Language resource

        public static System.Globalization.CultureInfo CultureInfo
        {
            get
            {
                // Reads the current thread's UI culture, so two threads serving the same session
                // can see different cultures.
                return System.Threading.Thread.CurrentThread.CurrentUICulture;
            }
        }

        public static string GetString(string resourceName)
        {
            // Uses the ResourceManager lookup for the thread's current UI culture and returns null
            // for an unknown name.
            return Properties.Resources.ResourceManager.GetString(resourceName);            
        }

        public static string GetStringOrEmpty(string resourceName)
        {
            return GetString(resourceName) ?? string.Empty;
        }

        /// <summary>
        /// Vráti text zo Resource. 
        /// Ak Resource nemá ResourceManager, vráti [[resourceName]]; ak text v ňom neexistuje, vráti null.
        /// </summary>
        public static string GetStringOrNull(string resourceName, Type resourceType)
        {
            // Looks up a static ResourceManager property of any visibility. The [[name]] marker is
            // returned only when the property exists but its value is null or is not a
            // ResourceManager. For a type without the property, GetProperty yields null and the
            // GetValue call throws.
            var resourceManager = resourceType.GetProperty("ResourceManager", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(null, null) as System.Resources.ResourceManager;
            if (resourceManager == null)
                return $"[[{resourceName}]]";
            // Passes the thread's UI culture explicitly and returns null when the name has no
            // entry.
            return resourceManager.GetString(resourceName, CultureInfo);
        }

        /// <summary>
        /// Vráti text zo Resource. 
        /// Ak text v ňom neexistuje, vráti prázdny reťazec.
        /// </summary>
        public static string GetStringOrEmpty(string resourceName, Type resourceType)
        {
            return GetStringOrNull(resourceName, resourceType) ?? string.Empty;
        }
        #endregion
        /// <summary>
        /// Most listed operations are allowed only for SK, and Receipt only for CZ. TestPrint,
        /// DayReport, PrintFreeText, Cash, Card, Voucher, Check and OtherStorno are allowed for
        /// every country. Any operation that is not listed falls to default and is allowed.
        /// </summary>
        public static bool AllowedOperation(Operation operation)
        {
            switch (operation)
            {
                case Operation.BillPaymentCheque:
                    return IsSK;
                case Operation.BillPaymentVoucher:
                    return IsSK;
                case Operation.Prepayment:
                    return IsSK;
                case Operation.VoucherTicket:
                    return IsSK;
                case Operation.PrepaidTicketForEvent:
                    return IsSK;
                case Operation.ReservedTable:
                    return IsSK;
                case Operation.SalaryAccount:
                    return IsSK;
                case Operation.TestPrint:
                    return true;
                case Operation.DayReport:
                    return true;
                case Operation.CashSaleWithRegistration:
                    return IsSK;
                case Operation.PrepaidCard:
                    return IsSK;
                case Operation.PrintFreeText:
                    return true;
                case Operation.Cash:
                    return true;
                case Operation.Card:
                    return true;
                case Operation.Voucher:
                    return true;
                case Operation.Check:
                    return true;
                case Operation.SalesType:
                    return IsSK;
                case Operation.OperationStorno:
                    return IsSK;
                case Operation.OtherStorno:
                    return true;
                case Operation.Stornation:
                    return IsSK;
                case Operation.Receipt:
                    // Receipt is the only case tied to CZ, and it is refused under any other
                    // country.
                    return IsCZ;
                case Operation.DiscountOnBill:
                    return IsSK;
                case Operation.DiscountOnItem:
                    return IsSK;
                case Operation.Complaint:
                    return IsSK;
                case Operation.PackageReceipt:
                    return IsSK;
                case Operation.Reset:
                    return IsSK;
                case Operation.LongText:
                    return IsSK;
                case Operation.CreditNote:
                    return IsSK;
                case Operation.PageBreak:
                    return IsSK;
                case Operation.Textile:
                    return IsSK;
                case Operation.Paragon:
                    return IsSK;
                default: 
                    return true;
            }
        }
    }
}
