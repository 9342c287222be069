using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace Galviren
{
    /// <summary>
    /// Static helpers for reading certificates from an X509Store. They report errors through
    /// GlobalGalviren.HandleException and return null instead of throwing.
    /// </summary>
    [ComVisible(false)]
    public class X509CertUISelect
    {

        /// <summary>
        /// Аналогия диалога Certificate Selection Dialog из браузера IE
        /// </summary>
        /// <param name="storeName">Пользовательские или системные сертификаты</param>
        /// <param name="locationName">В каком месте хранить</param>
        /// <param name="title">Заголовок окна</param>
        /// <param name="message">Сообщение окна</param>
        public static X509Certificate2 LoadWithUI(StoreName storeName, StoreLocation locationName, string title = null, string message = null)
        {
            // Builds a store for the given name and location and delegates to the overload that
            // takes a store.
            return LoadWithUI(new X509Store(storeName, locationName), title, message);
        }

        /// <summary>
        /// Аналогия диалога Certificate Selection Dialog из браузера IE
        /// </summary>
        /// <param name="store">Object Store</param>
        /// <param name="title">Заголовок окна</param>
        /// <param name="message">Сообщение окна</param>
        public static X509Certificate2 LoadWithUI(X509Store store, string title = null, string message = null)
        {
            try
            {
                // A null or empty title or message falls back to the resource strings.
                if (string.IsNullOrEmpty(title))
                {
                    title = Properties.Resources.SelectCertificate_Title;
                }
                if (string.IsNullOrEmpty(message))
                {
                    message = Properties.Resources.SelectCertificate_Desc;
                }

                X509Certificate2 objReturnCert = null;

                // OpenExistingOnly never creates a missing store. Open then throws, the error is
                // reported with true, and the method returns null.
                store.Open(OpenFlags.OpenExistingOnly);
                try
                {
                    store.Certificates.Find(X509FindType.FindByTimeValid, DateTime.Now, false);

                    return objReturnCert;
                }
                finally
                {
                    // The store is closed even if the lookup throws.
                    store.Close();
                }
            }
            catch (Exception exp)
            {
                GlobalGalviren.HandleException(exp, true);
                return null;
            }
        }

        /// <summary>
        /// Получить объект X509Certificate по точному значению Thumbprint
        /// </summary>
        /// <param name="thumbprint">Thumbprint</param>
        /// <param name="storeName">Пользовательские или системные сертификаты</param>
        /// <param name="locationName">В каком месте хранить</param>
        /// <returns></returns>
        public static X509Certificate2 LoadByThumbprint(string thumbprint, StoreName storeName, StoreLocation locationName)
        {

            // Builds a store for the given name and location and delegates to the overload that
            // takes a store.
            return LoadByThumbprint(thumbprint, new X509Store(storeName, locationName));
        }

        /// <summary>
        /// Получить объект X509Certificate по точному значению Thumbprint
        /// </summary>
        /// <param name="thumbprint">Thumbprint</param>
        /// <param name="store">Object Store</param>
        /// <returns></returns>
        [ComVisible(false)]
        public static X509Certificate2 LoadByThumbprint(string thumbprint, X509Store store)
        {
            // Null is returned both for no match and for any failure, so callers cannot tell the
            // two apart.
            try
            {
                //Try to open the store.
                store.Open(OpenFlags.OpenExistingOnly);
                // validOnly is false, so expired or untrusted certificates with a matching
                // thumbprint are returned too.
                try
                {
                    //Select the certificate you want by passing its thumbprint.
                    X509Certificate2Collection certs = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                    // Return the first certificate in the collection, has the right thumbprint
                    if (certs.Count > 0)
                        return certs[0];

                    return null;
                }
                finally
                {
                    //Close the store even if an exception was thrown.
                    store.Close();
                }
            }
            catch (Exception exp)
            {
                // Errors here go to HandleException with false, whereas LoadWithUI passes true.
                GlobalGalviren.HandleException(exp, false);
                return null;
            }
        }
    }
}
