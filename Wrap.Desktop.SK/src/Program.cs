/*
 * Starts the desktop application for country code SK with the command-line arguments, and shows
 * any exception that escapes startup in an error dialog.
 */
using Wrap.Desktop;
using Galviren.Core;
using System;
using System.Windows.Forms;

namespace Wrap.Desktop.SK
{
  internal static class Program
  {
    [STAThread]
    private static void Main(string[] param)
    {
      try
      {
        ApplicationStartup.StartApplication(param, CountryCode.SK);
      }
      catch (Exception ex)
      {
        // Formatting the exception as an object inserts its ToString text, so the dialog shows
        // type, message and stack trace.
        MessageBox.Show(string.Format("Error \n{0}", (object) ex), "Error runtime", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }
  }
}
