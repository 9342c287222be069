using Wrap.Desktop;
using Galviren.Core;
using System;

namespace Wrap.Desktop.CZ
{
    /// <summary>
    /// Entry class for the Czech build; all startup work is delegated to the shared routine.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] param)
        {
            // Arguments pass through unchanged; only the country code differs per edition.
            ApplicationStartup.StartApplication(param, CountryCode.CZ);
        }
    }
}
