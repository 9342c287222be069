/*
 * Extends the cash printer driver with EET online reporting. Before a fiscal bill without a FIK is
 * printed, the driver either sends the sale to the EET service and stores the returned codes on
 * the bill, or, for a print-only sale, just computes the PKP. Every step that needs the
 * certificate goes through WithCertificate, which loads it from a file or a store according to
 * EETOnlineConfig. PrintBill wraps the base printing and records one Answer per call on the bill.
 */
using Galviren.Devices.Printers.Properties;

namespace Galviren.Devices.Printers
{
    using System;
    using System.Collections.Generic;

    using Tools.EET;
    using Tools.EET.Data;
    using Tools.EET.Response;

    using EETErrorType = Tools.EET.Response.EEOdpovedChyba.EETErrorType;


    [System.Runtime.InteropServices.ComVisible(false)]
    public class EETOnline : CashPrinter, IEETDevice
    {
        // Class variables
        private readonly EETOnlineConfig EETConfig;


        // Constructors
        public EETOnline(IConfigDevice config) : base(config)
        {
            // A null config gives EETConfig a fresh default EETOnlineConfig, while the base
            // constructor has already received null. A config of any other type leaves EETConfig
            // null.
            if (config == null) config = new EETOnlineConfig();
            if (config is EETOnlineConfig) EETConfig = config as EETOnlineConfig;
        }


        // Methods
        /// <summary>
        /// Loads PKP from EET and sends print request to printer.
        /// </summary>
        public override bool SendBill(Bill bill)
        {
            // Only fiscal bills that have EET data and no FIK yet go through EET. Every other
            // bill, including one that already holds a FIK, is printed directly, with errors
            // reported as errors.
            if (!bill.NonFiscal && bill.EETData != null && string.IsNullOrEmpty(bill.EETData.FIK))
            {
                if(EETConfig.OnlineMode == EETOnlineMode.Disabled)
                    throw new Tools.MessageException(Resources.EETOnline_EETDisabledError);

				var data = bill.EETData;
                // For any sale mode except Print, the data is sent first and the bill's EETData is
                // replaced by the result, which may hold an error instead of a FIK. Send mode
                // stops there and returns true without printing.
                if (data.SaleMode != EETSaleMode.Print)
                {
                    bill.EETData = SendEETData(data, true);

                    if (data.SaleMode == EETSaleMode.Send)
                        return true;
                }
                else
                {
                    // Print mode contacts no server here: the EETTrzba is built with the
                    // certificate only to copy its PKP onto the bill.
                    var eetTrzba = WithCertificate(cert => ProvideEETTrzba(cert, data, true));

                    bill.EETData = bill.EETData.With(pkp: eetTrzba.PKP);
                }

                // Bills that went through EET print with forceErrorsAsWarnings, so a false result
                // from the base printer is still returned as true.
                return PrintBill(bill, true);
            }

            return PrintBill(bill, false);
        }

        /// <summary>
        /// Adds exactly one Answer to bill.ReturnedAnswerCollection per call: an informational one
        /// on success, or one flagged IsError on an exception, with Warning severity when
        /// forceErrorsAsWarnings is set and Error otherwise. Exceptions from the base printer are
        /// caught and turned into false.
        /// </summary>
        private bool PrintBill(Bill bill, bool forceErrorsAsWarnings)
        {
            // The Answer reads bill.EETData at call time, after SendBill has replaced it. With a
            // FIK present, the time and bill number come from the EET data; otherwise they are
            // DateTime.Now and an empty string.
            Action<Func<Answer, Answer>> onUpdateOdpoved = (onUpdateOdpoved) => {
                bill.ReturnedAnswerCollection.Add(onUpdateOdpoved(new Answer()
                {
                    Command = Command.Sale,
                    DeviceIsReady = true,
                    EventType = System.Diagnostics.TraceEventType.Information,
                    EventTypeApp = System.Diagnostics.TraceEventType.Information,
                    ServerIsOn = true,
                    EETData = bill.EETData,
                    Time = bill.EETData != null && !string.IsNullOrEmpty(bill.EETData.FIK)
                            ? bill.EETData.dat_trzby
                            : DateTime.Now,
                    BillNoStr = bill.EETData != null && !string.IsNullOrEmpty(bill.EETData.FIK)
                            ? bill.EETData.porad_cis
                            : string.Empty
                }));
            };

            try
            {
                var value = base.SendBill(bill) || forceErrorsAsWarnings;

                onUpdateOdpoved((o) => o);

                return value;
            }
            catch (Exception ex)
            {
                onUpdateOdpoved((o) => {
                    o.Message = ex.Message;
                    o.IsError = true;
                    o.EventTypeApp = o.EventType = forceErrorsAsWarnings ? System.Diagnostics.TraceEventType.Warning : System.Diagnostics.TraceEventType.Error;

                    return o;
                });

                return false;
            }
        }

        /// <summary>
        /// Data that already has a FIK is returned as is and not sent again. firstSentDefault is
        /// only used when data.prvni_zaslani has no value.
        /// </summary>
        public EETData SendEETData(EETData data, bool firstSentDefault)
        {
            if(EETConfig.OnlineMode == EETOnlineMode.Disabled)
                throw new Tools.MessageException(Resources.EETOnline_EETDisabledError);

            if (!string.IsNullOrEmpty(data.FIK))
                return data;

            var response = SendAndGetResponse(data, firstSentDefault);

            // A null response becomes error type 999 with "Unknown error". A service error keeps
            // its text, code and type, and a timeout gets type -1 with a fixed message. Every
            // non-null response also copies FIK, BKP and PKP into the data.
            if (response == null)
            {
                GlobalGalviren.ServerManager.LogAction($"EET: Unknown error");

                data = data.With(errorMessage: "Unknown error", errorType: 999);
            }
            else
            {
                if (response.Error != null && response.Error.ErrorType != EETErrorType.NoError)
                    data = data.With(response.FIK, response.BKP, response.PKP, $"{response.Error.Text} ({response.Error.Code})", (int)response.Error.ErrorType);
                else if(response.IsTimeout)
                    data = data.With(response.FIK, response.BKP, response.PKP, "EET server není k dispozici.", errorType: -1);
                else
                    data = data.With(response.FIK, response.BKP, response.PKP);
            }

            if (GlobalGalviren.IsDebugMode && response != null)
            {
                GlobalGalviren.ServerManager.LogAction(response.DebugRequestData);
                GlobalGalviren.ServerManager.LogAction(response.DebugResponseData);
            }

            return data;
        }

        private EETEmbedded ProvideEmbedded()
        {
            return new EETEmbedded(EETConfig.ServiceUrl, "OdeslaniTrzby", EETConfig.ServiceMaxWait);
        }

        /// <summary>
        /// Copies EETData fields onto the request arguments. FirstSent takes the data's own flag
        /// when set, and TestMode is on for both test online modes.
        /// </summary>
        private EETTrzba ProvideEETTrzba(System.Security.Cryptography.X509Certificates.X509Certificate2 cert, EETData data, bool firstSentDefault)
        {
            return new EETTrzba(new EETTrzba.EETTrzbaArgs()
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
                Certificate = cert,
                FirstSent = data.prvni_zaslani.GetValueOrDefault(firstSentDefault),
                OfficeId = data.id_provoz,
                PaymentMode = (EETMod)data.rezim,

                DicOfDelegation = data.dic_poverujiciho,
                PaperBaseTaxWithTaxExemtion = data.zakl_nepodl_dph,
                PaperTotalPriceForNextSettlement = data.urceno_cerp_zuct,
                PaperTotalPriceIsSettlement = data.cerp_zuct,
                PaperUsedGoodsTotalPriceTax1 = data.pouzit_zboz1,
                PaperUsedGoodsTotalPriceTax2 = data.pouzit_zboz2,
                PaperUsedGoodsTotalPriceTax3 = data.pouzit_zboz3,
                TotalPriceInTravelAgencyDphMode = data.cest_sluz,

                TestMode = EETConfig.OnlineMode == EETOnlineMode.Test_PlaygroundURL || EETConfig.OnlineMode == EETOnlineMode.Test_ProductionURL,
            });
        }

        /// <summary>
        /// Logs the bill number with the returned FIK and BKP, plus any service error. Exceptions
        /// go to the global handler and are rethrown, so callers of SendEETData receive them
        /// instead of an error stored in the data.
        /// </summary>
        private EETResponse SendAndGetResponse(EETData data, bool firstSentDefault)
        {
            try
            {
                var response = WithCertificate(cert => ProvideEmbedded().SendDataToEET(ProvideEETTrzba(cert, data, firstSentDefault)));

                if (response != null)
                {
                    GlobalGalviren.ServerManager.LogAction($"EET: p.c.{data.porad_cis}, FIK:{response.FIK}, BKP:{response.BKP}");

                    if (response.Error != null && response.Error.ErrorType != EETErrorType.NoError)
                        GlobalGalviren.ServerManager.LogAction($"EET error: {response.Error.Text} ({response.Error.ErrorType})");
                }

                return response;
            }
            catch(Exception ex)
            {
                GlobalGalviren.HandleException(ex, false, data, data.porad_cis);
                throw ex;
            }
        }

        /// <summary>
        /// Checks the settings before loading anything: a file certificate needs both a path and a
        /// password, and a store certificate needs a thumbprint. Any gap, a missing file or a null
        /// loaded certificate raises the same setup MessageException. A certificate is loaded on
        /// every call and passed to f, whose result is returned.
        /// </summary>
        private T WithCertificate<T>(Func<System.Security.Cryptography.X509Certificates.X509Certificate2, T> f)
        {
            if ((!EETConfig.CertFromStore && string.IsNullOrEmpty(EETConfig.PasswordDecrypted)) ||
                (!EETConfig.CertFromStore && string.IsNullOrEmpty(EETConfig.CertPath)) ||
                (EETConfig.CertFromStore && string.IsNullOrEmpty(EETConfig.CertThumbprint)))
                throw new Tools.MessageException(Resources.EETOnlineCertificateSetupIssue);

            System.Security.Cryptography.X509Certificates.X509Certificate2 cert = null;
            
            if (EETConfig.CertFromStore)
            {
                cert = X509CertUISelect.LoadByThumbprint(EETConfig.CertThumbprint, EETConfig.CertStoreName, EETConfig.CertStoreLocation);
            }
            else
            {
                var certFile = new System.IO.FileInfo(EETConfig.CertPath);

                if (!certFile.Exists)
                    throw new Tools.MessageException(Resources.EETOnlineCertificateSetupIssue);

                cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(certFile.FullName, EETConfig.PasswordDecrypted, System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable);
            }

            if (cert == null)
                throw new Tools.MessageException(Resources.EETOnlineCertificateSetupIssue);

            return f(cert);
        }

        /// <summary>
        /// Returns normally only when the test call gives a response with no error. A null response
        /// throws a plain Exception, and a service error throws a MessageException with the error
        /// text and code.
        /// </summary>
        public void TestCert()
        {
            var response = WithCertificate(cert => ProvideEmbedded().TestEET(new EETEmbedded.EETTestArgs() { Certificate = cert }));

            if (response == null)
                throw new Exception("Unknown error.");
            else
            {
                if (response.Error != null && response.Error.ErrorType != EETErrorType.NoError)
                    throw new Tools.MessageException($"{response.Error.Text} ({response.Error.Code})");
            }
        }
    }
}
