using Galviren.Properties;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Galviren.Devices.Printers
{
    /// <summary>
    /// Kept out of COM so these helpers are reachable only from managed code.
    /// </summary>
    [ComVisibleAttribute(false)]
    class X509CertUISelect
    {
        /// <summary>
        /// Loads the X509 cert UI select.
        /// </summary>
        /// <param name="storeName">Name of the store.</param>
        /// <param name="locationName">Name of the location.</param>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <returns>X509Certificate2.</returns>
        internal static X509Certificate2 LoadWithUI(StoreName storeName, StoreLocation locationName, string title = null, string message = null)
        {
            // A new store object is built per call; it is opened and closed inside the overload.
            return X509CertUISelect.LoadWithUI(new X509Store(storeName, locationName), title, message);
        }
        /// <summary>
        /// Loads the X509 cert UI select.
        /// </summary>
        /// <param name="store">The store.</param>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <returns>X509Certificate2.</returns>
        internal static X509Certificate2 LoadWithUI(X509Store store, string title = null, string message = null)
        {
            try
            {
                if (string.IsNullOrEmpty(title))
                {
                    title = Resources.SelectCertificate_Title;
                }
                if (string.IsNullOrEmpty(message))
                {
                    message = Resources.SelectCertificate_Desc;
                }
                // OpenExistingOnly makes Open throw for a store that does not exist instead of
                // creating it; the exception reaches the catch below.
                store.Open(OpenFlags.OpenExistingOnly);
                X509Certificate2Collection certificates;
                try
                {
                    certificates = store.Certificates.Find(X509FindType.FindByTimeValid, DateTime.Now, false);
                }
                finally
                {
                    // Closing in finally releases the store handle even when the search throws.
                    store.Close();
                }
                return SelectFromList(certificates, title, message);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing store, is reported to the application's handler
                // and yields null instead of propagating.
                GlobalGalviren.HandleException(ex);
                return null;
            }
        }

        /// <summary>
        /// Lets the user pick one of the certificates in a list; null when cancelled or empty.
        /// </summary>
        private static X509Certificate2 SelectFromList(X509Certificate2Collection certificates, string title, string message)
        {
            using (var form = new System.Windows.Forms.Form { Text = title, Width = 520, Height = 320, StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen })
            {
                var list = new System.Windows.Forms.ListBox { Dock = System.Windows.Forms.DockStyle.Fill };
                var ok = new System.Windows.Forms.Button { Text = "OK", Dock = System.Windows.Forms.DockStyle.Bottom, DialogResult = System.Windows.Forms.DialogResult.OK };
                foreach (X509Certificate2 c in certificates)
                    list.Items.Add($"{c.GetNameInfo(X509NameType.SimpleName, false)} ({c.NotAfter:d}, {c.Thumbprint})");
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.Controls.Add(new System.Windows.Forms.Label { Text = message, Dock = System.Windows.Forms.DockStyle.Top });
                form.AcceptButton = ok;
                list.DoubleClick += (s, e) => form.DialogResult = System.Windows.Forms.DialogResult.OK;
                return form.ShowDialog() == System.Windows.Forms.DialogResult.OK && list.SelectedIndex >= 0 ? certificates[list.SelectedIndex] : null;
            }
        }

        /// <summary>
        /// Load X509 certificate from store by thumbprint.
        /// </summary>
        /// <param name="thumbprint">The thumbprint.</param>
        /// <param name="storeName">Name of the store.</param>
        /// <param name="locationName">Name of the location.</param>
        /// <returns>X509Certificate2.</returns>
        internal static X509Certificate2 LoadByThumbprint(string thumbprint, StoreName storeName, StoreLocation locationName)
        {
            // The store is created here and opened and closed by the overload, so callers need not
            // manage it.
            return X509CertUISelect.LoadByThumbprint(thumbprint, new X509Store(storeName, locationName));
        }
        /// <summary>
        /// Load X509 certificate from store by thumbprint.
        /// </summary>
        /// <param name="thumbprint">The thumbprint.</param>
        /// <param name="store">The store.</param>
        /// <returns>X509Certificate2.</returns>
        [ComVisible(false)]
        internal static X509Certificate2 LoadByThumbprint(string thumbprint, X509Store store)
        {
            try
            {
                store.Open(OpenFlags.OpenExistingOnly);
                try
                {
                    // With validOnly false, expired or untrusted certificates with this thumbprint
                    // are returned too.
                    X509Certificate2Collection certificates = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                    if (certificates.Count > 0)
                    {
                        // Only the first match is returned; further matches are ignored.
                        return certificates[0];
                    }
                }
                finally
                {
                    store.Close();
                }
                return null;
            }
            catch (Exception ex)
            {
                // Errors are reported with the extra false argument and surface to the caller only
                // as null.
                GlobalGalviren.HandleException(ex, false);
                return null;
            }
        }
    }
}
