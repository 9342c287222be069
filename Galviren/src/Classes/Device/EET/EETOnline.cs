/*
 * Extends the cash printer so that fiscal bills carry EET data before they are printed. SendBill
 * either sends the data through SendEETData, which copies FIK, BKP and PKP or an error message and
 * code into a new EETData via With, or, in Print mode, only builds the request locally to take its
 * PKP. Every step that needs signing goes through WithCertificate, which checks the certificate
 * settings in EETOnlineConfig, loads the certificate from the store or from a file, and throws
 * MessageException when setup is incomplete. PrintBill wraps the base printer and appends one
 * odpoved record to the bill's ReturnedAnswerCollection, whether printing succeeds or throws.
 * TestCert uses the same certificate path for a test call.
 */
using Galviren.Classes;
using Galviren.Classes.Device;
using Galviren.Classes.Device.CashPrinter;
using Galviren.Classes.EdpFiles;
using Galviren.Classes.ProcessingData;
using Galviren.Core;
using Galviren.Properties;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Tools.EET;
using Tools.EET.Data;

namespace Galviren.Classes.Device.EET
{
    [ComVisible(false)]
    public class EETOnline : CashPrinter.CashPrinter
    {
        /// <summary>
        /// Kept as the derived config type so the mode, certificate, URL and wait settings can be
        /// read without casting the base config.
        /// </summary>
        private readonly EETOnlineConfig EETConfig;

        /// <summary>
        /// The same config object is handed to the base printer and stored here, so changes to it
        /// are seen by both.
        /// </summary>
        public EETOnline(EETOnlineConfig config)
            : base(config)
        {
            this.EETConfig = config;
        }

        public override bool SendBill(Bill bill)
        {
            // EET handling happens only for fiscal bills that have EET data and no FIK yet. A bill
            // that already has a FIK goes to the else branch and is printed with normal error
            // handling, so it is never sent twice.
            if (!bill.NonFiscal && bill.EETData != null && string.IsNullOrEmpty(bill.EETData.FIK))
            {
                // SendEETData repeats this check, but the Print branch never calls it, so this
                // check is what stops that branch too.
                if (EETConfig.OnlineMode == EETOnlineMode.Disabled)
                {
                    throw new Tools.MessageException(Resources.EETOnline_EETDisabledError);
                }

                var data = bill.EETData;

                // Modes other than Print send first. In Send mode the method returns true right
                // after sending, without printing, even when the returned EETData holds an error
                // message. Exceptions thrown while sending propagate to the caller.
                if (data.SaleMode != EETSaleMode.Print)
                {
                    // Replaces the bill's EETData, so the codes or the error text travel with the
                    // bill into PrintBill. The local data still refers to the old object, which is
                    // why the SaleMode check below reads the original mode.
                    bill.EETData = SendEETData(data, true);

                    if (data.SaleMode == EETSaleMode.Send)
                    {
                        return true;
                    }
                }
                else
                {
                    // Print mode builds the signed request with the certificate but sends nothing;
                    // only the PKP is taken from it.
                    var eetTrzba = WithCertificate((cert) =>
                    {
                        return ProvideEETTrzba(cert, data, true);
                    });

                    // Only the PKP is added, so FIK stays empty and PrintBill records the current
                    // time and an empty bill number.
                    bill.EETData = bill.EETData.With(pkp: eetTrzba.PKP);
                }

                // Passing true makes a false result from the base printer count as success, and
                // logs a thrown error at Warning level; the method still returns false when
                // printing throws.
                return PrintBill(bill, true); // won't mark as non-printed when error occurs
            }
            else
            {
                // Non-fiscal bills, bills without EET data and bills that already have a FIK.
                return PrintBill(bill, false);
            }
        }

        /// <summary>
        /// Always adds exactly one answer record, through the success path or the catch block.
        /// </summary>
        private bool PrintBill(Bill bill, bool forceErrorsAsWarnings)
        {
            // Builds the default success record and lets the caller change it before it is added.
            // Time and BillNoStr come from the EET data only when a FIK exists; otherwise they are
            // the current time and an empty string.
            Action<Func<odpoved, odpoved>> addReturnedAnswerCollection = onUpdateOdpoved =>
            {
                bill.ReturnedAnswerCollection.Add(
                    onUpdateOdpoved.Invoke(
                        new odpoved
                        {
                            Command = Command.Sale,
                            DeviceIsReady = true,
                            EventType = System.Diagnostics.TraceEventType.Information,
                            EventTypeApp = System.Diagnostics.TraceEventType.Information,
                            ServerIsOn = true,
                            EETData = bill.EETData,

                            Time = bill.EETData != null && !string.IsNullOrEmpty(bill.EETData.FIK) ? bill.EETData.dat_trzby : DateTime.Now,
                            BillNoStr = bill.EETData != null && !string.IsNullOrEmpty(bill.EETData.FIK) ? bill.EETData.porad_cis : ""
                        }
                    )
                );
            };

            try
            {
                // Example: when the base printer returns false and forceErrorsAsWarnings is true,
                // the result is true.
                var result = base.SendBill(bill) || forceErrorsAsWarnings;
                // The identity function keeps the default Information record unchanged.
                addReturnedAnswerCollection(o => o);
                return result;
            }
            catch (Exception ex)
            {
                // The same record is marked as an error with the exception message; its level is
                // Warning when errors are forced to warnings, otherwise Error.
                addReturnedAnswerCollection(o =>
                {
                    o.Message = ex.Message;
                    o.IsError = true;
                    o.EventTypeApp = o.EventType = forceErrorsAsWarnings ? System.Diagnostics.TraceEventType.Warning : System.Diagnostics.TraceEventType.Error;

                    return o;
                });
                // The exception is not rethrown, so callers see only the false result and the
                // record.
                return false;
            }
        }

        /// <summary>
        /// Returns new EETData describing the outcome. A null response gives "Unknown error" with
        /// code 999. A service error gives its text and code, with ErrorType stored as the error
        /// code. A timeout gives a fixed message with code -1. Any other response copies only FIK,
        /// BKP and PKP.
        /// </summary>
        internal EETData SendEETData(EETData data, bool firstSentDefault)
        {
            if (EETConfig.OnlineMode == EETOnlineMode.Disabled)
            {
                throw new Tools.MessageException(Resources.EETOnline_EETDisabledError);
            }

            // Data that already has a FIK is returned unchanged without another send.
            if (!string.IsNullOrEmpty(data.FIK))
            {
                return data;
            }

            // Exceptions raised here were already passed to the global handler and rethrown in
            // SendAndGetResponse, so they leave this method as well.
            var response = SendAndGetResponse(data, firstSentDefault);

            if (response == null)
            {
                GlobalGalviren.ServerManager.LogAction(
                    string.Format(
                        "EET: Unknown error"
                    )
                );

                // A null response has no codes, so only the message and 999 are set.
                data = data.With(message: "Unknown error", errorCode: 999);
            }
            else if (response.Error != null && response.Error.ErrorType != Tools.EET.Response.EEOdpovedChyba.EETErrorType.Ok)
            {
                string message = $"{response.Error.Text} ({response.Error.Code})";

                // The text shows Error.Code, while the stored code is the ErrorType cast to int.
                // An error is checked before a timeout, so it takes precedence.
                data = data.With(response.FIK, response.BKP, response.PKP, message, (int)response.Error.ErrorType);
            }
            else if (response.IsTimeout)
            {
                // -1 marks a timeout; any codes present in the response are still copied.
                data = data.With(response.FIK, response.BKP, response.PKP, "EET server není k dispozici.", -1);
            }
            else
            {
                data = data.With(response.FIK, response.BKP, response.PKP);
            }

            // The raw request and response are logged only in debug mode.
            if (GlobalGalviren.IsDebugMode && response != null)
            {
                GlobalGalviren.ServerManager.LogAction(response.DebugRequestData);
                GlobalGalviren.ServerManager.LogAction(response.DebugResponseData);
            }

            return data;
        }

        /// <summary>
        /// Creates a new client on each call from the configured URL and wait time.
        /// </summary>
        private EETEmbedded ProvideEmbedded()
        {
            return new EETEmbedded(EETConfig.ServiceUrl, "OdeslaniTrzby", EETConfig.ServiceMaxWait);
        }

        /// <summary>
        /// Maps the EETData fields onto the request arguments. prvni_zaslani overrides
        /// firstSentDefault when it is set. TestMode is true for both Test_* modes, so
        /// Test_ProductionURL sends test-flagged data to the production address chosen by
        /// ServiceUrl.
        /// </summary>
        private EETTrzba ProvideEETTrzba(X509Certificate2 cert, EETData data, bool firstSentDefault)
        {
            var args = new EETTrzba.EETTrzbaArgs()
            {
                Dic = data.dic_popl,
                PaperNo = data.porad_cis,
                PaperTotalPriceDph = data.celk_trzba,
                PaperBaseTax1 = data.zakl_dan1,
                PaperTax1 = data.dan1,
                PaperBaseTax2 = data.zakl_dan2,
                PaperTax2 = data.dan2,
                PaperBaseTax3 = data.zakl_dan3,
                PaperTax3 = data.dan3,
                PaperSuppliedDate = data.dat_trzby,
                CashDeskId = data.id_pokl,
                FirstSent = data.prvni_zaslani ?? firstSentDefault,
                OfficeId = data.id_provoz,
                PaymentMode = (Tools.EET.Data.EETMod)data.rezim,
                DicOfDelegation = data.dic_poverujiciho,
                PaperBaseTaxWithTaxExemtion = data.zakl_nepodl_dph,
                PaperTotalPriceForNextSettlement = data.urceno_cerp_zuct,
                PaperTotalPriceIsSettlement = data.cerp_zuct,
                PaperUsedGoodsTotalPriceTax1 = data.pouzit_zboz1,
                PaperUsedGoodsTotalPriceTax2 = data.pouzit_zboz2,
                PaperUsedGoodsTotalPriceTax3 = data.pouzit_zboz3,
                TotalPriceInTravelAgencyDphMode = data.cest_sluz,
                TestMode = (EETConfig.OnlineMode == EETOnlineMode.Test_ProductionURL || EETConfig.OnlineMode == EETOnlineMode.Test_PlaygroundURL) ? true : false,
                Certificate = cert
            };

            return new EETTrzba(args);
        }

        /// <summary>
        /// Signs and sends inside WithCertificate. For any non-null response it logs the bill
        /// number, FIK and BKP, and it logs a second line when the service reports an error.
        /// </summary>
        private EETResponse SendAndGetResponse(EETData data, bool firstSentDefault)
        {
            try
            {
                var response = WithCertificate((Func<X509Certificate2, EETResponse>)((cert) =>
                {
                    var embedded = ProvideEmbedded();
                    var trzba = ProvideEETTrzba(cert, data, firstSentDefault);
                    return embedded.SendDataToEET(trzba);
                }));

                if (response != null)
                {
                    GlobalGalviren.ServerManager.LogAction(
                        string.Format(
                            "EET: p.c.{0}, FIK:{1}, BKP:{2}",
                            data.porad_cis,
                            response.FIK,
                            response.BKP
                        )
                    );

                    if (response.Error != null && response.Error.ErrorType != Tools.EET.Response.EEOdpovedChyba.EETErrorType.Ok)
                    {
                        GlobalGalviren.ServerManager.LogAction(
                            string.Format(
                                "EET error: {0} ({1})",
                                response.Error.Text,
                                response.Error.ErrorType
                            )
                        );
                    }
                }

                return response;
            }
            catch (Exception ex)
            {
                // The exception goes to the global handler together with the data and the bill
                // number before it is rethrown.
                GlobalGalviren.HandleException(ex, false, data, data.porad_cis);
                throw ex; // intentially because of retcode
            }
        }

        /// <summary>
        /// This device always supports the EET operation; any other operation follows the
        /// cash-printer rules.
        /// </summary>
        public static bool IsPossible(Operation operation, EETOnlineConfig config)
        {
            if (operation == Operation.EET)
            {
                return true;
            }
            else
            {
                return CashPrinter.CashPrinter.IsPossible(operation, config);
            }
        }

        /// <summary>
        /// Checks the settings, loads the certificate, then invokes f with it. File mode needs both
        /// a password and a path, while store mode needs a thumbprint. A missing setting, a missing
        /// file or a null certificate all throw the same setup-issue MessageException.
        /// </summary>
        private T WithCertificate<T>(Func<X509Certificate2, T> f)
        {
            if ((!EETConfig.CertFromStore && string.IsNullOrEmpty(this.EETConfig.PasswordDecrypted))
                || (!EETConfig.CertFromStore && string.IsNullOrEmpty(EETConfig.CertPath))
                || (EETConfig.CertFromStore && string.IsNullOrEmpty(EETConfig.CertThumbprint)))
            {
                throw new Tools.MessageException(Resources.EETOnlineCertificateSetupIssue);
            }
            // load certificate
            X509Certificate2 cert = null;
            if (EETConfig.CertFromStore)
            {
                // The store name and location were recorded by the editor together with the
                // thumbprint.
                cert = X509CertUISelect.LoadByThumbprint(EETConfig.CertThumbprint, EETConfig.CertStoreName, EETConfig.CertStoreLocation);
            }
            else
            {
                var certFile = new FileInfo(EETConfig.CertPath);

                if (!certFile.Exists)
                {
                    throw new Tools.MessageException(Resources.EETOnlineCertificateSetupIssue);
                }

                cert = new X509Certificate2(certFile.FullName, EETConfig.PasswordDecrypted /* zaklada se varianta elektronicke distribuce */, X509KeyStorageFlags.Exportable);
            }

            // Catches a store lookup that found nothing.
            if (cert == null)
            {
                throw new Tools.MessageException(Resources.EETOnlineCertificateSetupIssue);
            }

            return f.Invoke(cert);
        }
        /// <summary>
        /// Sends a test request with the configured certificate. It returns nothing on success,
        /// throws a plain Exception on a null response, and throws MessageException carrying the
        /// service's text and code on an error.
        /// </summary>
        public void TestCert()
        {
            var response = WithCertificate((cert) =>
            {
                var embedded = ProvideEmbedded();
                var testArgs = new EETEmbedded.EETTestArgs();
                testArgs.Certificate = cert;
                return embedded.TestEET(testArgs);
            });

            if (response == null)
            {
                throw new Exception("Unknown error.");
            }
            else if (response.Error != null && response.Error.ErrorType != Tools.EET.Response.EEOdpovedChyba.EETErrorType.Ok)
            {
                string message = $"{response.Error.Text} ({response.Error.Code})";

                throw new Tools.MessageException(message);
            }
        }
    }
}
