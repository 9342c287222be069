using System;
using System.Text;
using System.Resources;
using System.Reflection;
using System.Threading;

namespace Galviren.Models.Devices
{
    /// <summary>
    /// Resource lookups use the thread's current UI culture at call time, so results can differ
    /// from one thread to another.
    /// </summary>
    internal class LocalResourceManager
    {
        /// <summary>
        /// Default local resource manager ResourceManager
        /// </summary>
        static ResourceManager localResource => Properties.ModelsDevicesResources.ResourceManager;

        /// <summary>
        ///   Vrati retazec localizovaneho resourceName ale nie z default resourceManager, ale z
        ///   targeted myResourceClass cize vyraz nazov myResourceClass.resourceName sa lookupne
        ///   v resourceManager danej triedy.
        ///   
        /// PRIKLAD;
        /// 
        /// Zdroj (kopirovany priamo z HardwareConfiguration_Listener.cs)
        /// 
        ///     void StandModeChanged(string resourceNameString, string stateString)
        ///     {
        ///         lbStandMode.Text = LocalResorceManager.GetString(resourceNameString) + " : " + LocalResorceManager.Get(stateString, typeof(ResourceDT));
        ///     }
        ///     Priklad pouzitia vo WallOrderSystem (kde su rozne kombinacie resourceName a targetClass)
        ///     ------------------------TARGET CLASS----+-----LOCALIZED-RESOURCE-NAME ZO SLOVNIKA CLASS.-// 
        ///     StandModeChanged("Laneless", "ON");     //  ResourceDT.cs            ... Hardware.Laneless.              ON
        ///     StandModeChanged("Laneless", "OFF");    //  ResourceDT.cs            ... Hardware.Laneless.              OFF
        ///     StandModeChanged("Multilane", "ON");    //  ResourceDT.cs            ... Hardware.Multilane              ON
        ///     StandModeChanged("Multilane", "OFF");   //  ResourceDT.cs            ... Hardware.Multilane              OFF
        ///     StandModeChanged("SideList", "ON");     //  ResourceDT.cs            ... Hardware.SideList               ON
        ///     StandModeChanged("SideList", "OFF");    //  ResourceDT.cs            ... Hardware.SideList               OFF
        ///     StandModeChanged("Serial", "ON");       //  ResourceDT.cs            ... Hardware.Serial                 ON                
        ///     StandModeChanged("Serial", "OFF");      //  ResourceDT.cs            ... Hardware.Serial                 OFF 
        ///</summary>
        /// <param name="resourceName"></param>
        /// <param name="resourceType"></param>
        /// <returns></returns>
        public static string GetStringOrNull(string resourceName, Type resourceType)
        {
            // resourceType must expose a static ResourceManager property. If the property returns
            // something other than a ResourceManager, the lookup below yields the "[[name]]"
            // marker.
            ResourceManager resourceManager = resourceType.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null, null) as ResourceManager;
            return GetStringOrNull(resourceName, resourceManager);
        }

        public static string GetStringOrNull(string resourceName, ResourceManager resourceManager)
        {
            if (resourceManager == null)
            {
                // A missing manager yields a visible marker instead of null. For example,
                // "Laneless" becomes "[[Laneless]]", so callers that expect null for "not found"
                // do not get it here.
                return System.String.Format("[[{0}]]", resourceName);
            }
            // Returns null when the key does not exist.
            return resourceManager.GetString(resourceName, Thread.CurrentThread.CurrentUICulture);
        }

        /// <summary>
        /// Returs always not null (if the lookup key/resourceName not exist, then It returns string.Empty)
        /// </summary>
        public static string GetStringOrEmpty(string resourceName, Type resourceType)
        {
            return GetStringOrNull(resourceName, resourceType) ?? String.Empty;
        }

        /// <summary>
        /// A missing key returns the bare resource name without the prefix. A found key returns the
        /// prefix plus the text. For example, prefix "Hw: " with the value "Printer" gives "Hw:
        /// Printer".
        /// </summary>
        public static string GetStringOrEmpty(string resourceName, string prefix, Type resourceType)
        {
            var nameFromResource = GetStringOrNull(resourceName, resourceType);
            return nameFromResource == null ? resourceName : prefix + nameFromResource;
        }

        /// <summary>
        /// Returs always not null (if the lookup key/resourceName not exist, then It returns string.Empty)
        /// </summary>
        public static string GetStringOrEmpty(string resourceName, ResourceManager resourceManager = null)
        {
            // The result is empty only for a missing key. A null manager is replaced by
            // localResource first.
            return GetStringOrNull(resourceName, resourceManager ?? localResource) ?? String.Empty;
        }

        public static string GetStringOrEmpty(string resourceName, string prefix, ResourceManager resourceManager = null)
        {
            var nameFromResource = GetStringOrNull(resourceName, resourceManager ?? localResource);
            return nameFromResource == null ? resourceName : prefix + nameFromResource;
        }
    }
}
