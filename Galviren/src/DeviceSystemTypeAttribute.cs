using Galviren.Core;
using System;

namespace Galviren
{
    /// <summary>
    /// Atribut pouziteho systemu
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = false)]
    public sealed class DeviceSystemTypeAttribute : Attribute
    {
        /// <summary>
        /// Systém, na ktorom takéto zariadenie musim použiť
        /// </summary>
        public DeviceTypeSystem DeviceSystemType { get; set; } = DeviceTypeSystem.Others;

        /// <summary>
        /// Implicit systmem
        /// </summary>
        /// <param name="deviceTypeSystem">systém na ktory je zariadenie určene</param>
        public DeviceSystemTypeAttribute(DeviceTypeSystem deviceTypeSystem)
        {
            // Always replaces the Others default, because this is the only constructor.
            DeviceSystemType = deviceTypeSystem;
        }
    }
}
