/*
 * Defines the JSON shapes exchanged with a payment terminal, together with the Newtonsoft
 * converters and enums they depend on. Outgoing messages start at DataModelRequest, which wraps a
 * SaleToPOIRequest holding a MessageHeader and request bodies. Many nested parts are created on
 * first read, so callers can assign deep values on a fresh request without null checks. Replies
 * are read into DataModelResponse and SaleToPOIResponse. The custom converters map unknown enum
 * names to a fallback, read amounts from numbers or comma-decimal strings, and parse timestamps
 * with one fixed pattern. Response and BaseDataModel turn the numeric and enum codes into
 * localized text through description attributes on the enum members.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Galviren.Devices.PayTerm.Helpers;
using Galviren.Devices.PayTerm.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;
using Tools;
using Tools.ComponentModel;


namespace Galviren.Devices.PayTerm.Nexo
{
    /// <summary>
    /// Serves only as an outer container, so every model, converter and enum is named as
    /// NexoModels.X. BaseDataModel has its own property called ResultCode, so it reaches the enum
    /// through the NexoModels.ResultCode qualifier.
    /// </summary>
    internal class NexoModels
    {
        /// <summary>
        /// Root object for a message sent to the terminal; its only member is the SaleToPOIRequest
        /// envelope, serialized under that key.
        /// </summary>
        public class DataModelRequest
        {
            SaleToPOIRequest saleToPOIRequest;
            /// <summary>
            /// The first read creates an empty envelope and later reads return that same instance,
            /// so request.SaleToPOIRequest.PaymentRequest can be assigned straight away.
            /// </summary>
            public SaleToPOIRequest SaleToPOIRequest { get => saleToPOIRequest ??= new(); set => saleToPOIRequest = value; }
        }
        /// <summary>
        /// Root object for a reply. Through BaseDataModel it also carries an int? ResultCode beside
        /// the envelope, which GetResultCode and GetResultMessage turn into a ResultCode member and
        /// its localized text.
        /// </summary>
        public class DataModelResponse : BaseDataModel
        {
            public SaleToPOIResponse SaleToPOIResponse { get; set; }
        }

        /// <summary>
        /// Envelope for one outgoing message: a header plus one property per request kind. Unlike
        /// many nested bodies, none of these is created on access, so a body the caller does not
        /// assign stays null.
        /// </summary>
        public class SaleToPOIRequest
        {
            public MessageHeader MessageHeader { get; set; }
            public PaymentRequest PaymentRequest { get; set; }
            public ReversalRequest ReversalRequest { get; set; }
            public TransactionStatusRequest TransactionStatusRequest { get; set; }
            public AbortRequest AbortRequest { get; set; }
            public ReconciliationRequest ReconciliationRequest { get; set; }
            public DiagnosisRequest DiagnosisRequest { get; set; }
            public AdminRequest AdminRequest { get; set; }
        }
        /// <summary>
        /// Envelope for one reply. ReversalResponse is typed as PaymentResponse, so a reversal
        /// reply is read into the same shape as a payment reply: receipts, result, sale and POI
        /// data, and Response.
        /// </summary>
        public class SaleToPOIResponse
        {
            public MessageHeader MessageHeader { get; set; }
            public PaymentResponse PaymentResponse { get; set; }
            public PaymentResponse ReversalResponse { get; set; }
            public TransactionStatusResponse TransactionStatusResponse { get; set; }
            public ReconciliationResponse ReconciliationResponse { get; set; }
            public DiagnosisResponse DiagnosisResponse { get; set; }
            public AdminResponse AdminResponse { get; set; }
        }

        /// <summary>
        /// Reconciliation reply. Totals nest first by PaymentCurrency in TransactionTotals and then
        /// by TransactionType in PaymentTotals.
        /// </summary>
        public class ReconciliationResponse
        {
            /// <summary>
            /// An unknown ReconciliationType name reads as SaleReconciliation, the member with
            /// value 0.
            /// </summary>
            [JsonConverter(typeof(StringEnumConverterWithDefault<ReconciliationType>))]
            public ReconciliationType ReconciliationType { get; set; }
            public int POIReconciliationID { get; set; }
            public ProprietaryTags ProprietaryTags { get; set; }
            public List<TransactionTotals> TransactionTotals { get; set; }
            public Response Response { get; set; }
        }

        /// <summary>
        /// Reply to a DiagnosisRequest. POIStatus reports on the terminal's components and
        /// HostStatus on the host link; either stays null when the reply omits it.
        /// </summary>
        public class DiagnosisResponse
        {
            public Response Response { get; set; }
            public POIStatus POIStatus { get; set; }
            public HostStatus HostStatus { get; set; }
        }
        /// <summary>
        /// HostDiagnosisFlag is a plain bool, so it reads false unless a caller sets it.
        /// </summary>
        public class DiagnosisRequest
        {
            public string POIID { get; set; }
            public bool HostDiagnosisFlag { get; set; }
        }
        /// <summary>
        /// Adds no members, so an admin reply is read as a bare Response with Result,
        /// ErrorCondition, the message strings and ResultCode at its top level.
        /// </summary>
        public class AdminResponse : Response
        {
        }
        /// <summary>
        /// ServiceIdentification has a single member, Reboot, at value 0, so an AdminRequest that
        /// is only created, with nothing set, already names Reboot.
        /// </summary>
        public class AdminRequest
        {
            [JsonConverter(typeof(StringEnumConverterWithDefault<ServiceIdentification>))]
            public ServiceIdentification ServiceIdentification { get; set; }
        }
        /// <summary>
        /// The OK flags are bool?, so a flag the terminal leaves out stays null rather than
        /// becoming false. Callers can tell a missing report from a reported failure.
        /// </summary>
        public class POIStatus
        {
            /// <summary>
            /// An unreadable GlobalStatus falls back to value 0, which is OK, not to the
            /// Unreachable named in the enum's DefaultValue attribute.
            /// </summary>
            [JsonConverter(typeof(StringEnumConverterWithDefault<GlobalStatus>))]
            public GlobalStatus GlobalStatus { get; set; }
            public bool? SecurityOKFlag { get; set; }
            public bool? CardReaderOKFlag { get; set; }
            public bool? PrinterOKFlag { get; set; }
            /// <summary>
            /// The JSON key is PrinterStatusType while the C# property is PrinterStatus; an unknown
            /// value reads as OK (value 0).
            /// </summary>
            [JsonProperty("PrinterStatusType")]
            [JsonConverter(typeof(StringEnumConverterWithDefault<PrinterStatus>))]
            public PrinterStatus PrinterStatus { get; set; }
            public bool? CommunicationOKFlag { get; set; }
            public bool? PEDOKFlag { get; set; }
            public bool? PoiReady { get; set; }
        }
        /// <summary>
        /// IsReachableFlag is a plain bool, so a reply that omits it reads as not reachable
        /// (false).
        /// </summary>
        public class HostStatus
        {
            public bool IsReachableFlag { get; set; }
            public ProprietaryTags ProprietaryTags { get; set; }
        }
        public class TransactionTotals
        {
            public string PaymentCurrency { get; set; }
            public List<PaymentTotals> PaymentTotals { get; set; }
        }

        /// <summary>
        /// One total for one transaction type within a currency.
        /// </summary>
        public class PaymentTotals
        {
            [JsonConverter(typeof(StringEnumConverterWithDefault<TransactionType>))]
            public TransactionType TransactionType { get; set; }
            public int TransactionCount { get; set; }
            /// <summary>
            /// TransactionAmount is a non-nullable decimal, so DecimalFormatConverter throws
            /// JsonSerializationException on a JSON null here instead of yielding zero. Numbers,
            /// and strings with a comma decimal separator, are both accepted.
            /// </summary>
            [JsonConverter(typeof(DecimalFormatConverter))]
            public decimal TransactionAmount { get; set; }
        }
        /// <summary>
        /// ProprietaryTags is created on first read, so a caller can set tags through
        /// request.ProprietaryTags without allocating the object first.
        /// </summary>
        public class ReconciliationRequest
        {
            /// <summary>
            /// Left unset, ReconciliationType is SaleReconciliation (value 0);
            /// AcquirerSynchronisation has to be assigned explicitly.
            /// </summary>
            [JsonConverter(typeof(StringEnumConverterWithDefault<ReconciliationType>))]
            public ReconciliationType ReconciliationType { get; set; }
            public ProprietaryTags proprietaryTags;
            public ProprietaryTags ProprietaryTags { get => proprietaryTags ??= new(); set => proprietaryTags = value; }
        }
        /// <summary>
        /// Names the exchange to abort through MessageReference, which is created on first read.
        /// Its MessageCategory starts as Payment (value 0), so aborting any other category needs
        /// that field set.
        /// </summary>
        public class AbortRequest
        {
            MessageReference messageReference;
            public MessageReference MessageReference { get => messageReference ??= new(); set => messageReference = value; }
        }
        /// <summary>
        /// Reply to a TransactionStatusRequest. Response tells whether the lookup worked.
        /// RepeatedMessageResponse, when present, carries the header and body of the earlier reply
        /// being repeated. An int? ResultCode is inherited from BaseDataModel.
        /// </summary>
        public class TransactionStatusResponse : BaseDataModel
        {
            public RepeatedMessageResponse RepeatedMessageResponse { get; set; }
            public Response Response { get; set; }
        }

        public class RepeatedMessageResponse
        {
            public MessageHeader MessageHeader { get; set; }
            public RepeatedResponseMessageBody RepeatedResponseMessageBody { get; set; }
        }

        /// <summary>
        /// Mirrors the body slots of SaleToPOIResponse: a repeated payment lands in PaymentResponse
        /// and a repeated reversal in ReversalResponse, both in the PaymentResponse shape.
        /// </summary>
        public class RepeatedResponseMessageBody
        {
            public PaymentResponse PaymentResponse { get; set; }
            public PaymentResponse ReversalResponse { get; set; }
        }
        /// <summary>
        /// MessageReference is created on first read so its fields can be set in place.
        /// ReceiptReprintFlag is bool?, so it stays null, which is distinct from false, unless a
        /// caller sets it.
        /// </summary>
        public class TransactionStatusRequest
        {
            MessageReference messageReference;
            public MessageReference MessageReference { get => messageReference ??= new(); set => messageReference = value; }
            public bool? ReceiptReprintFlag { get; set; }
        }
        /// <summary>
        /// Points at an earlier exchange by its category and by the ServiceID, SaleID and POIID it
        /// used. All three identifiers are strings and stay null until set.
        /// </summary>
        public class MessageReference
        {
            [JsonConverter(typeof(StringEnumConverterWithDefault<MessageCategory>))]
            public MessageCategory MessageCategory { get; set; }
            public string ServiceID { get; set; }
            public string SaleID { get; set; }
            public string POIID { get; set; }
        }
        /// <summary>
        /// ProtocolVersion starts as 3.1. The three enums start at their value-0 members Payment,
        /// Service and Request, so a new header describes a payment service request until a caller
        /// changes it.
        /// </summary>
        public class MessageHeader
        {
            public string ProtocolVersion { get; set; } = "3.1";
            [JsonConverter(typeof(StringEnumConverterWithDefault<MessageCategory>))]
            public MessageCategory MessageCategory { get; set; }
            [JsonConverter(typeof(StringEnumConverterWithDefault<MessageClass>))]
            public MessageClass MessageClass { get; set; }
            [JsonConverter(typeof(StringEnumConverterWithDefault<MessageType>))]
            public MessageType MessageType { get; set; }
            public string POIID { get; set; }
            public string SaleID { get; set; }
            public string ServiceID { get; set; }
        }
        /// <summary>
        /// SaleData is created on first read, so it never reads as null, even for a reply that had
        /// none. POIData, PaymentResult and Response have no such default and can be null.
        /// </summary>
        public class PaymentResponse
        {
            SaleData saleData;
            /// <summary>
            /// Receipts are read through SafeCollectionConverter. It loads the JSON value as a
            /// token and passes it, with the List type, to a helpers extension instead of binding
            /// it directly.
            /// </summary>
            [JsonConverter(typeof(SafeCollectionConverter))]
            public List<PaymentReceipt> PaymentReceipt { get; set; }
            public PaymentResult PaymentResult { get; set; }
            public SaleData SaleData { get => saleData ??= new(); set => saleData = value; }
            public POIData POIData { get; set; }
            public Response Response { get; set; }
        }

        /// <summary>
        /// Outcome block shared by the replies. Result, the wire ErrorCondition, the two message
        /// strings and ResultCode are read from JSON. ErrorCondition, IsSuccess, ToString and
        /// GetAdditionalResponseLocalizedMessage derive the collapsed error and the display text
        /// from them.
        /// </summary>
        public class Response
        {
            /// <summary>
            /// A reply without a Result key leaves Result at value 0, which is Success. Only a
            /// Result that is present but unreadable falls back to Failure, through the converter.
            /// </summary>
            [JsonConverter(typeof(StringEnumConverterWithDefault<Result>))]
            public Result Result { get; set; }
            string additionalResponse;
            string merchantDisplayOutput;
            public string AdditionalResponse { get => additionalResponse; set => additionalResponse = value; }
            public string MerchantDisplayOutput { get => merchantDisplayOutput; set => merchantDisplayOutput = value; }

            /// <summary>
            /// Holds the full wire code under the JSON key ErrorCondition, including composite
            /// values such as 5001 or 10008. An unknown name reads as Unknow (0).
            /// </summary>
            [JsonProperty("ErrorCondition")]
            [JsonConverter(typeof(StringEnumConverterWithDefault<ErrorCondition>))]
            public ErrorCondition ErrorConditionFull { get; set; }

            /// <summary>
            /// Not serialized; collapses the full code to one of the base members 0 to 7 for
            /// display.
            /// </summary>
            [JsonIgnore]
            public ErrorCondition ErrorCondition
            {
                get
                {
                    int val = (int)ErrorConditionFull;

                    // Values below 1000 pass through unchanged. Values strictly between 1000 and
                    // 10000 keep only their thousands digit: BUSY 5001 gives 5001 / 1000 = 5,
                    // Busy, and REVERSAL_NO_REVERSIBLE_TRN 1018 gives 1, NotAllowed. Exactly 1000,
                    // and anything from 10000 up such as WRONG_PIN 10011, gives Unknow.
                    if (val < 1000)
                        return ErrorConditionFull;
                    else if (val < 10000 && val > 1000)
                        return (ErrorCondition)(val / 1000);
                    else
                        return ErrorCondition.Unknow;
                }
            }

            /// <summary>
            /// Chooses the text to show in a fixed order. First, for a non-success Result that has
            /// a ResultCode, it uses that code's text. Next, when ErrorConditionFull is positive,
            /// it uses the text of the full condition, not the collapsed one. Failing both, it
            /// returns the raw AdditionalResponse, which may be null.
            /// </summary>
            public string GetAdditionalResponseLocalizedMessage()
            {
                string message = string.Empty;
                if (Result != Result.Success)
                {
                    // The int goes to the int overload of GetResultMessage, which casts it to the
                    // ResultCode enum, so 204 yields the CANCELED_BY_USER text.
                    if (ResultCode.HasValue)
                        return BaseDataModel.GetResultMessage(ResultCode.GetValueOrDefault(-1));
                }
                // This step is reached on Success, or when no ResultCode came. Unknow (0) and
                // negative values skip it.
                if (ErrorConditionFull > 0)
                {
                    message = BaseDataModel.GetErrorConditionMessage(ErrorConditionFull);
                }
                if (!message.IsNullOrEmpty())
                    return message;
                return additionalResponse;
            }

            /// <summary>
            /// True only for Success; a Partial result counts as not successful.
            /// </summary>
            public bool IsSuccess => Result == Result.Success;

            /// <summary>
            /// Example: Result Failure with ErrorConditionFull 5001 collapses to Busy and gives
            /// "failure text: additional text - busy text (Busy)". When the collapsed value is
            /// Unknow, which includes every code from 10000 up, the part after the dash is dropped.
            /// </summary>
            public override string ToString()
            {
                if (Result == Result.Success)
                    return BaseDataModel.GetResultMessage(Result.Success);
                else if (ErrorCondition == ErrorCondition.Unknow)
                    return $"{BaseDataModel.GetResultMessage(Result)}: {AdditionalResponse ?? ""}";

                return $"{BaseDataModel.GetResultMessage(Result)}: {AdditionalResponse ?? ""} - {BaseDataModel.GetErrorConditionMessage(ErrorCondition)} ({ErrorCondition})";
            }

            /// <summary>
            /// Not the one from BaseDataModel, since Response does not inherit that class; it is
            /// read from a ResultCode key inside the Response block itself.
            /// </summary>
            public int? ResultCode { get; set; }
        }

        //Converter pridaný z dôvodu, že ak by sa získal enum ktorý nie je obsiahnutý v danom enumerátore
        //Emv api padalo kedže sa použil algoritmus tejto triedy FromType(Enum enum)
        public class StringEnumConverterWithDefault<T> : StringEnumConverter
        {
            /// <summary>
            /// Any failure in the base converter yields default(T) instead of an exception. This
            /// covers an unknown name, a wrong token type or an out-of-range number. default(T) is
            /// the enum member with value 0, not the member named in the enum's [DefaultValue]
            /// attribute. Result is the exception and falls back to Failure; for ErrorCondition it is Unknow.
            /// </summary>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                try
                {
                    return base.ReadJson(reader, objectType, existingValue, serializer);
                }
                catch (Exception)
                {
                    // The check is on T, the enum named in the attribute, not on the objectType
                    // passed in.
                    if (typeof(T) == typeof(Result))
                        return Result.Failure;
                    return default(T);
                }
            }
        }
        /// <summary>
        /// Returns Unknow when the token's value is an empty string, and for any failure in the
        /// base converter. A JSON null gives a null reader.Value, so the ToString call throws and
        /// the catch returns Unknow as well.
        /// </summary>
        public class StringEnumConverterErrorCondition : StringEnumConverter
        {
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                try
                {
                    if (string.IsNullOrEmpty(reader.Value.ToString()))
                        return ErrorCondition.Unknow;

                    return base.ReadJson(reader, objectType, existingValue, serializer);
                }
                catch (Exception)
                {
                    return ErrorCondition.Unknow;
                }
            }
        }

        /// <summary>
        /// Carries the terminal's own transaction ID and timestamp, the counterpart of the
        /// sale-side ID in SaleData.
        /// </summary>
        public class POIData
        {
            public TransactionId POITransactionID { get; set; }
        }
        /// <summary>
        /// An unknown DocumentQualifier reads as SaleReceipt (value 0). The property
        /// requiredSignatureFlag keeps its lower-case first letter and is written under that exact
        /// name.
        /// </summary>
        public class PaymentReceipt
        {
            [JsonConverter(typeof(StringEnumConverterWithDefault<DocumentQualifier>))]
            public DocumentQualifier DocumentQualifier { get; set; }
            public bool IntegratedPrintFlag { get; set; }
            public OutputContent OutputContent { get; set; }
            public bool requiredSignatureFlag { get; set; }
        }
        /// <summary>
        /// Receipt body as DotypayData print items and/or plain OutputText lines. An unknown
        /// OutputFormat reads as Dotypay (value 0), not as the Text named by the enum's
        /// DefaultValue.
        /// </summary>
        public class OutputContent
        {
            [JsonConverter(typeof(StringEnumConverterWithDefault<OutputFormat>))]
            public OutputFormat OutputFormat { get; set; }
            public List<DotypayPrintData> DotypayData { get; set; }
            public List<OutputText> OutputText { get; set; }
        }
        public class OutputText
        {
            public string Text { get; set; }
        }
        /// <summary>
        /// One structured print item; the lower-case property names are written as JSON keys
        /// exactly as they stand. A missing or unknown type reads as twocolumns (value 0), whereas
        /// a TwoColumn starts at text.
        /// </summary>
        public class DotypayPrintData
        {
            [JsonConverter(typeof(StringEnumConverterWithDefault<PrintType>))]
            public PrintType type { get; set; }
            public PrintFormat format { get; set; }
            public string text { get; set; }
            public TwoColumn left { get; set; }
            public TwoColumn right { get; set; }
            public string data { get; set; }
            public string enumValue { get; set; }
        }
        /// <summary>
        /// An unknown align reads as start (value 0). When absent, bold and size read as false and
        /// 0.
        /// </summary>
        public class PrintFormat
        {
            [JsonConverter(typeof(StringEnumConverterWithDefault<PrintAlign>))]
            public PrintAlign align { get; set; }
            public bool bold { get; set; }
            public int size { get; set; }
        }
        /// <summary>
        /// One cell of a two-column print line, used as the left and right of a DotypayPrintData.
        /// </summary>
        public class TwoColumn
        {
            /// <summary>
            /// value must be <see cref="PrintType.text"/>
            /// </summary>
            [JsonConverter(typeof(StringEnumConverterWithDefault<PrintType>))]
            public PrintType type { get; set; } = PrintType.text;
            public PrintFormat format { get; set; }
            public string text { get; set; }
        }
        /// <summary>
        /// OriginalPOITransaction and ProprietaryTags are created on first read, so reversal
        /// details can be filled in place. ReversalReason starts as MerchantCancel (value 0).
        /// </summary>
        public class ReversalRequest
        {
            OriginalPOITransaction originalPOITransaction;
            public OriginalPOITransaction OriginalPOITransaction { get => originalPOITransaction ??= new(); set => originalPOITransaction = value; }
            [JsonConverter(typeof(StringEnumConverterWithDefault<ReversalReason>))]
            public ReversalReason ReversalReason { get; set; }
            public ProprietaryTags proprietaryTags;
            public ProprietaryTags ProprietaryTags { get => proprietaryTags ??= new(); set => proprietaryTags = value; }

            /// <summary>
            /// Written by DecimalFormatConverter as a bare number with two decimals, so 12.5 goes
            /// out as 12.50.
            /// </summary>
            [JsonConverter(typeof(DecimalFormatConverter))]
            public decimal? ReversedAmount { get; set; }
        }
        /// <summary>
        /// All three parts are created on first read, so
        /// request.PaymentTransaction.AmountsReq.RequestedAmount can be assigned on a new
        /// PaymentRequest without any null checks.
        /// </summary>
        public class PaymentRequest
        {
            PaymentData paymentData;
            PaymentTransaction paymentTransaction;
            SaleData saleData;

            public PaymentData PaymentData { get => paymentData ??= new(); set => paymentData = value; }
            public PaymentTransaction PaymentTransaction { get => paymentTransaction ??= new(); set => paymentTransaction = value; }
            public SaleData SaleData { get => saleData ??= new(); set => saleData = value; }
        }
        /// <summary>
        /// POITransactionID is created on first read. AmountValue is optional and formatted like
        /// the other amounts. LastTransactionFlag is a plain bool and reads false unless set.
        /// </summary>
        public class OriginalPOITransaction
        {
            TransactionId poiTransactionID;
            public TransactionId POITransactionID { get => poiTransactionID ??= new(); set => poiTransactionID = value; }

            public string SaleID { get; set; }
            public string POIID { get; set; }

            public string CustomerLanguage { get; set; }
            public string AcquirerID { get; set; }

            [JsonConverter(typeof(DecimalFormatConverter))]
            public decimal? AmountValue { get; set; }

            public bool LastTransactionFlag { get; set; }
        }
        /// <summary>
        /// PaymentType starts as Normal (value 0), so a Refund or any other kind has to be set
        /// explicitly.
        /// </summary>
        public class PaymentData
        {
            [JsonConverter(typeof(StringEnumConverterWithDefault<PaymentType>))]
            public PaymentType PaymentType { get; set; }
        }

        /// <summary>
        /// AmountsReq and ProprietaryTags are created on first read. OriginalPOITransaction and
        /// SaleItem are not, and they stay null until assigned.
        /// </summary>
        public class PaymentTransaction
        {
            AmountsReqResp amountsReq;
            ProprietaryTags proprietaryTags;
            List<SaleItem> saleItem;

            public AmountsReqResp AmountsReq { get => amountsReq ??= new(); set => amountsReq = value; }
            public ProprietaryTags ProprietaryTags { get => proprietaryTags ??= new(); set => proprietaryTags = value; }
            public OriginalPOITransaction OriginalPOITransaction { get; set; }
            public List<SaleItem> SaleItem { get => saleItem; set => saleItem = value; }
        }
        /// <summary>
        /// ItemAmount is a string. UnitPrice is a decimal without DecimalFormatConverter, so it
        /// uses Newtonsoft's default decimal handling rather than the fixed two-decimal format.
        /// </summary>
        public class SaleItem
        {
            public string ProductCode { get; set; }
            public string UnitOfMeasure { get; set; }
            public string ItemAmount { get; set; }
            public decimal UnitPrice { get; set; }
        }
        /// <summary>
        /// Amounts as requested and as answered (AmountsResp), plus card data and tags. None of
        /// these parts is created on access, so each can be null.
        /// </summary>
        public class PaymentResult
        {
            [JsonConverter(typeof(StringEnumConverterWithDefault<PaymentType>))]
            public PaymentType PaymentType { get; set; }
            public AmountsReqResp AmountsReq { get; set; }
            public AmountsReqResp AmountsResp { get; set; }
            public PaymentInstrumentData PaymentInstrumentData { get; set; }
            public ProprietaryTags ProprietaryTags { get; set; }
        }
        /// <summary>
        /// CardData is a public field, not a property; Newtonsoft's default contract still binds
        /// public fields.
        /// </summary>
        public class PaymentInstrumentData
        {
            public CardData CardData;
        }
        /// <summary>
        /// CardCountryCode is int?, so a missing code stays null. The other card details are kept
        /// as strings exactly as received.
        /// </summary>
        public class CardData
        {
            public string MaskedPan { get; set; }
            public string PaymentBrand { get; set; }
            public string PaymentAccountRef { get; set; }
            public string EntryMode { get; set; }
            public int? CardCountryCode { get; set; }
        }
        /// <summary>
        /// Every amount is a decimal? read and written by DecimalFormatConverter. A null reads and
        /// stays null, a string such as "12,50" reads as 12.50, and set values are written as bare
        /// numbers with two decimals.
        /// </summary>
        public class AmountsReqResp
        {
            [JsonConverter(typeof(DecimalFormatConverter))]
            public decimal? RequestedAmount { get; set; }
            [JsonConverter(typeof(DecimalFormatConverter))]
            public decimal? AuthorizedAmount { get; set; }
            [JsonConverter(typeof(DecimalFormatConverter))]
            public decimal? TipAmount { get; set; }
            [JsonConverter(typeof(DecimalFormatConverter))]
            public decimal? TotalRebatesAmount { get; set; }
            [JsonConverter(typeof(DecimalFormatConverter))]
            public decimal? TotalFeesAmount { get; set; }
            [JsonConverter(typeof(DecimalFormatConverter))]
            public decimal? CashBackAmount { get; set; }
            public string Currency { get; set; }
        }
        /// <summary>
        /// The bool? members stay null unless set, while ECRPrint and PrintReceipt are plain bools
        /// that read false. An unknown CardPresentationMethod reads as ICC (value 0), not as the
        /// CLESS named by the enum's DefaultValue.
        /// </summary>
        public class ProprietaryTags
        {
            public bool? AskForTip { get; set; }
            public string VariableSymbol { get; set; }
            public bool? AskForVariableSymbol { get; set; }
            public bool ECRPrint { get; set; }
            public bool PrintReceipt { get; set; }
            public string Aid { get; set; }
            public string ApplicationName { get; set; }
            public string AuthorizationCode { get; set; }
            public string Brand { get; set; }
            public string CardExpiration { get; set; }
            [JsonConverter(typeof(StringEnumConverterWithDefault<CardPresentationMethod>))]
            public CardPresentationMethod CardPresentationMethod { get; set; }
            /// <summary>
            /// Read and written with the same fixed pattern as every TimeStamp in these models.
            /// </summary>
            [JsonConverter(typeof(DotypayTimeStampConverter))]
            public DateTime? ReceiptDate { get; set; }
            public string SequenceNumber { get; set; }
            public bool? SignatureRequired { get; set; }
            public string TerminalId { get; set; }
            public bool? VerifiedByDevice { get; set; }
            public string Note { get; set; }
       
            /// <summary>
            /// Reuses DotypayPrintData, the same item shape as OutputContent.DotypayData.
            /// </summary>
            public List<DotypayPrintData> ReceiptData { get; set; }

            public string IssuerMid { get; set; }
            public string IssuerTid { get; set; }
            public string PanHash { get; set; }
            public string SpdhResponseCode { get; set; }
          
            /// <summary>
            /// Uses the same decimal handling as the amounts: null stays null, and strings are read
            /// with a comma decimal separator.
            /// </summary>
            [JsonConverter(typeof(DecimalFormatConverter))]
            public decimal? Balance { get; set; }
            public bool? HostResponseOK { get; set; }
            public string HostResponseMessage { get; set; }
        }
        /// <summary>
        /// SaleTransactionID is created on first read, so the sale's own ID and timestamp can be
        /// set in place.
        /// </summary>
        public class SaleData
        {
            TransactionId saleTransactionID;
            public TransactionId SaleTransactionID { get => saleTransactionID ??= new(); set => saleTransactionID = value; }
        }
        /// <summary>
        /// Pairs an ID string with an optional timestamp; it is used on both the sale side and the
        /// POI side.
        /// </summary>
        public class TransactionId
        {
            [JsonConverter(typeof(DotypayTimeStampConverter))]
            public DateTime? TimeStamp { get; set; }
            public string TransactionID { get; set; }
        }

        /// <summary>
        /// Maps the lower-case keys timestamp, message and status onto Pascal-case properties; the
        /// timestamp uses the shared date pattern.
        /// </summary>
        public class CloudGatewayDotypayResponse
        {
            [JsonProperty("timestamp")]
            [JsonConverter(typeof(DotypayTimeStampConverter))]
            public DateTime? TimeStamp { get; set; }

            [JsonProperty("message")]
            public string Message { get; set; }

            [JsonProperty("status")]
            public string Status { get; set; }
        }

        /// <summary>
        /// Fixes one date pattern for this converter in place of the base class's default ISO
        /// handling. H is the unpadded 24-hour specifier, so a time of 9:05:07 is written with hour
        /// 9 and not 09, while minutes and seconds always take two digits.
        /// </summary>
        public class DotypayTimeStampConverter : IsoDateTimeConverter
        {
            public DotypayTimeStampConverter()
            {
                this.DateTimeFormat = "yyyy-MM-ddTH:mm:ssZ";
            }
        }

        /// <summary>
        /// Gives decimals and nullable decimals one wire form. Reading accepts numbers and
        /// culture-formatted strings; writing emits a bare two-decimal number.
        /// </summary>
        public class DecimalFormatConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return (objectType == typeof(decimal) || objectType == typeof(decimal?));
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // Loads the whole value as a JToken first, so its type can be checked before a
                // parse path is chosen.
                JToken t = JToken.Load(reader);
                if (t.Type == JTokenType.Integer || t.Type == JTokenType.Float)
                {
                    // Integer and Float tokens both convert directly, so 5 gives 5 and 12.5 gives
                    // 12.5.
                    return t.ToObject<decimal>();
                }
                else if (t.Type == JTokenType.String)
                {
                    //Parse kvôli čárke ako desatine miesto
                    return decimal.Parse(t.ToString(), CultureInfo.GetCultureInfo("sk-SK"));
                }
                else if (t.Type == JTokenType.Null && objectType == typeof(decimal?))
                {
                    // A JSON null is accepted only when the target is decimal?; for a plain
                    // decimal it falls through to the exception below.
                    return null;
                }

                // Any other token, such as a boolean, an object, or a null aimed at a non-nullable
                // decimal, ends here.
                throw new JsonSerializationException("Unexpected token type: " + t.Type.ToString());
            }

            /// <summary>
            /// Writes the value raw, so it appears as a JSON number and not as a quoted string. The
            /// "F" format with the invariant culture gives two decimals and a period: 3m becomes
            /// 3.00 and 12.5m becomes 12.50.
            /// </summary>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (value == null)
                    return;
                writer.WriteRawValue(((decimal)value).ToString("F", CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// CanConvert accepts every type, so this converter applies only where an attribute
        /// attaches it.
        /// </summary>
        public class SafeCollectionConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => true;

            /// <summary>
            /// Reads the value into a JToken through the serializer, then hands the token, the
            /// target type and the serializer to the extension method for conversion.
            /// </summary>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var token = serializer.Deserialize<JToken>(reader);
                return token.ToObjectCollectionSafe(objectType, serializer);
            }

            /// <summary>
            /// With CanWrite false, Newtonsoft writes the list with its default handling and never
            /// calls WriteJson.
            /// </summary>
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        }

        /// <summary>
        /// Base for replies that carry an int? ResultCode. It also holds static helpers that turn
        /// Result, ResultCode, ErrorCondition, GlobalStatus and PrinterStatus values into localized
        /// text.
        /// </summary>
        internal class BaseDataModel
        {
            int? resultCode;

            /// <summary>
            /// Null gives UNDEFINED. Any other int is cast straight to ResultCode, so an unlisted
            /// number such as 999 comes back as a ResultCode with no named member.
            /// </summary>
            public ResultCode GetResultCode()
            {
                try
                {
                    if (!resultCode.HasValue)
                        return NexoModels.ResultCode.UNDEFINED;
                    return (ResultCode)resultCode.Value;
                }
                catch (Exception)
                {
                    return NexoModels.ResultCode.UNDEFINED;
                }
            }
            /// <summary>
            /// Feeds GetResultCode into the ResultCode overload, so a missing code yields the
            /// UNDEFINED text.
            /// </summary>
            public string GetResultMessage() => GetResultMessage(GetResultCode());
            /// <summary>
            /// Asks the GetAttribute extension for the member's DescriptionAttribute and passes a
            /// fallback built from the UNDEFINED resource. If the lookup still gives null, that
            /// resource string is returned directly.
            /// </summary>
            public static string GetResultMessage(ResultCode code)
            {
                var attr = code.GetAttribute<DescriptionAttribute>(new DescriptionAttribute(PayResources.PayTermResultUNDEFINED));
                return attr?.Description ?? PayResources.PayTermResultUNDEFINED;
            }
            /// <summary>
            /// Overload for raw ints, used by Response. The cast does not check the range.
            /// </summary>
            public static string GetResultMessage(int code) => GetResultMessage((ResultCode)code);

            public int? ResultCode
            {
                get => resultCode;
                set => resultCode = value;
            }

            /// <summary>
            /// Same lookup as GetResultMessage, but each helper has its own fallback: OK for
            /// printer status, Unreachable for global status, Unknow for error conditions and
            /// Failure for Result.
            /// </summary>
            public static string GetPrinterStatusMessage(PrinterStatus code)
            {
                var attr = code.GetAttribute<DescriptionAttribute>(new DescriptionAttribute(PayResources.PayPrinterStatusOK));
                return attr?.Description ?? PayResources.PayPrinterStatusOK;
            }
            public static string GetGlobalStatusMessage(GlobalStatus code)
            {
                var attr = code.GetAttribute<DescriptionAttribute>(new DescriptionAttribute(PayResources.PayTermGlobalStatusUnreachable));
                return attr?.Description ?? PayResources.PayTermGlobalStatusUnreachable;
            }
            public static string GetErrorConditionMessage(ErrorCondition code)
            {
                var attr = code.GetAttribute<DescriptionAttribute>(new DescriptionAttribute(PayResources.PayTermErrorConditionUnknow));
                return attr?.Description ?? PayResources.PayTermErrorConditionUnknow;
            }
            /// <summary>
            /// The compiler picks this overload, rather than the int or ResultCode one, from the
            /// argument's type. ToString relies on that when it passes a Result.
            /// </summary>
            public static string GetResultMessage(Result code)
            {
                var attr = code.GetAttribute<DescriptionAttribute>(new DescriptionAttribute(PayResources.PayTermResultFailure));
                return attr?.Description ?? PayResources.PayTermResultFailure;
            }
        }
        /// <summary>
        /// Holds a DeviceID and its POITerminalList entries, with the ResultCode inherited from
        /// BaseDataModel.
        /// </summary>
        public class TerminalList : BaseDataModel
        {
            public string DeviceID { get; set; }
            public List<TerminalInfo> POITerminalList { get; set; }
        }
        public class TerminalInfo
        {
            public string BusinessId { get; set; }
            public string Currency { get; set; }
            public string MerchantName { get; set; }
            public string POIID { get; set; }
            /// <summary>
            /// Joins the fields with commas in the order POIID, Currency, MerchantName, BusinessId.
            /// </summary>
            public override string ToString()
            {
                return $"{POIID}, {Currency}, {MerchantName}, {BusinessId}";
            }
        }
        /// <summary>
        /// Carries a ResultCode beside the message, the trace level and the custom data passed to
        /// MessageException, so a handler can turn the code into text with
        /// BaseDataModel.GetResultMessage.
        /// </summary>
        public class NexoException : MessageException
        {
            public NexoException(string message, System.Diagnostics.TraceEventType type, ResultCode resultCode, params object[] customData) : base(message, type, customData)
            {
                ResultCode = resultCode;
            }

            public ResultCode ResultCode { get; set; }

        }
        /// <summary>
        /// Enums definitions
        /// </summary>

        [DefaultValue(CLESS)]
        public enum CardPresentationMethod
        {
            /// <summary>
            /// ICC is value 0, so the enum converter returns it for an unknown name, not the CLESS
            /// named in the DefaultValue attribute.
            /// </summary>
            ICC,
            CLESS,
            CLESS_MAGSTRIPE,
            MAGSTRIPE,
            MANUAL_ENTRY,
        }

        [DefaultValue(SaleReceipt)]
        public enum DocumentQualifier
        {
            /// <summary>
            /// SaleReceipt is both value 0 and the DefaultValue, so the two fallbacks agree here.
            /// </summary>
            SaleReceipt,
            CashierReceipt,
        }

        /// <summary>
        /// Members 0 to 7 are the base conditions. The 1000-range members share their thousands
        /// digit with a base member and collapse to it in Response.ErrorCondition. The 10000-range
        /// members collapse to Unknow there, but keep their own text in
        /// GetAdditionalResponseLocalizedMessage.
        /// </summary>
        public enum ErrorCondition
        {
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionUnknow), typeof(PayResources))]
            Unknow = 0,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionNotAllowed), typeof(PayResources))]
            NotAllowed = 1,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionNotFound), typeof(PayResources))]
            NotFound = 2,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionInProgress), typeof(PayResources))]
            InProgress = 3,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionCancel), typeof(PayResources))]
            Cancel = 4,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionBusy), typeof(PayResources))]
            Busy = 5,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionAborted), typeof(PayResources))]
            Aborted = 6,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionRefusal), typeof(PayResources))]
            Refusal = 7,

            /// <summary>
            /// From NOT_FOUND 2001 through REFUSAL 7001, each member reuses the resource text of
            /// the base member its thousands digit maps to.
            /// </summary>
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionNotFound), typeof(PayResources))]
            NOT_FOUND = 2001,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionBusy), typeof(PayResources))]
            BUSY = 5001,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionAborted), typeof(PayResources))]
            ABORTED = 6001,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionCancel), typeof(PayResources))]
            CANCELLED = 4001,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionInProgress), typeof(PayResources))]
            IN_PROGRESS = 3001,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionRefusal), typeof(PayResources))]
            REFUSAL = 7001,

            /// <summary>
            /// Most members from here are 10000 and above, so they show as Unknow in the collapsed
            /// getter and in ToString.
            /// </summary>
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionMESSAGE_FORMAT_ERROR), typeof(PayResources))]
            MESSAGE_FORMAT_ERROR = 10001,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionDEVICE_OUT_OF_ORDER), typeof(PayResources))]

            DEVICE_OUT_OF_ORDER = 10002,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionUNAVAILABLE_DEVICE), typeof(PayResources))]

            UNAVAILABLE_DEVICE = 10003,
            /// <summary>
            /// NOT_ALLOWED is 1004, not in the 10000 range, so it collapses to NotAllowed (1).
            /// </summary>
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionNOT_ALLOWED), typeof(PayResources))]

            NOT_ALLOWED = 1004,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionUNAVAILABLE_SERVICE), typeof(PayResources))]

            UNAVAILABLE_SERVICE = 10005,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionLOGGED_OUT), typeof(PayResources))]

            LOGGED_OUT = 10006,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionINSERTED_CARD), typeof(PayResources))]

            INSERTED_CARD = 10007,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionUNREACHABLE_HOST), typeof(PayResources))]

            UNREACHABLE_HOST = 10008,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionINVALID_CARD), typeof(PayResources))]

            INVALID_CARD = 10009,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionPAYMENT_RESTRICTION), typeof(PayResources))]

            PAYMENT_RESTRICTION = 10010,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionWRONG_PIN), typeof(PayResources))]

            WRONG_PIN = 10011,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionCARD_REMOVED_PREMATURELY), typeof(PayResources))]

            CARD_REMOVED_PREMATURELY = 10012,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionCARD_READ_TIMEOUT), typeof(PayResources))]

            CARD_READ_TIMEOUT = 10013,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionLICENSE_EXPIRED), typeof(PayResources))]

            LICENSE_EXPIRED = 10014,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionCURRENCY_INVALID), typeof(PayResources))]

            CURRENCY_INVALID = 10015,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionCURRENCY_DOES_NOT_MATCH_MERCHANT), typeof(PayResources))]

            CURRENCY_DOES_NOT_MATCH_MERCHANT = 10016,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionTRN_ALREADY_EXISTS), typeof(PayResources))]

            TRN_ALREADY_EXISTS = 10017,
            /// <summary>
            /// 1018 collapses to NotAllowed (1), even though its own text is about the reversal.
            /// </summary>
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionREVERSAL_NO_REVERSIBLE_TRN), typeof(PayResources))]

            REVERSAL_NO_REVERSIBLE_TRN = 1018,
            /// <summary>
            /// 2019 and INVALID_TRN_REFERENCE 2020 both collapse to NotFound (2).
            /// </summary>
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionNO_TRN_FOUND), typeof(PayResources))]

            NO_TRN_FOUND = 2019,
            [LocalizedDescription(nameof(PayResources.PayTermErrorConditionINVALID_TRN_REFERENCE), typeof(PayResources))]

            INVALID_TRN_REFERENCE = 2020,
        }

        [DefaultValue(Unreachable)]
        public enum GlobalStatus
        {
            [LocalizedDescription(nameof(PayResources.PayTermGlobalStatusOK), typeof(PayResources))]
            OK,
            [LocalizedDescription(nameof(PayResources.PayTermGlobalStatusBusy), typeof(PayResources))]
            Busy,
            [LocalizedDescription(nameof(PayResources.PayTermGlobalStatusMaintenance), typeof(PayResources))]
            Maintenance,
            [LocalizedDescription(nameof(PayResources.PayTermGlobalStatusUnreachable), typeof(PayResources))]
            Unreachable,
        }

        [DefaultValue(Payment)]
        public enum MessageCategory
        {
            /// <summary>
            /// Members are written and read by name. Payment, value 0, is both the DefaultValue and
            /// the converter fallback.
            /// </summary>
            Payment,
            Reversal,
            TransactionStatus,
            Reconciliation,
            Abort,
            Input,
            Diagnosis,
            Admin,
        }

        [DefaultValue(Service)]
        public enum MessageClass
        {
            Service,
            Device
        }

        [DefaultValue(Request)]
        public enum MessageType
        {
            Request,
            Response
        }

        [DefaultValue(Text)]
        public enum OutputFormat
        {
            /// <summary>
            /// Dotypay is value 0 and so the converter fallback, even though the DefaultValue
            /// attribute names Text.
            /// </summary>
            Dotypay,
            Text,
            XHTML,
        }

        [DefaultValue(Normal)]
        public enum PaymentType
        {
            /// <summary>
            /// Written by name; Normal is value 0, which is both the starting value and the
            /// converter fallback.
            /// </summary>
            Normal,
            Refund,
            OneTimeReservation,
            FirstReservation,
            UpdateReservation,
            Completion,
            CashAdvance,
            CashDeposit,
            Recurring,
            Instalment,
            IssuerInstalment,
            PaidOut,
            VoiceAuthorisation,
        }

        public enum PrintAlign
        {
            /// <summary>
            /// These lower-case names are the exact JSON values. There is no DefaultValue
            /// attribute, so start (value 0) is the fallback.
            /// </summary>
            start,
            center,
            end,
        }
        public enum PrintType
        {
            /// <summary>
            /// twocolumns is value 0, so a DotypayPrintData without a type reads as a two-column
            /// line.
            /// </summary>
            twocolumns,
            division,
            text,
            image,
        }

        [DefaultValue(OK)]
        public enum PrinterStatus
        {
            /// <summary>
            /// OK is value 0 and the DefaultValue, so an unknown printer status reads as OK.
            /// </summary>
            [LocalizedDescription(nameof(PayResources.PayPrinterStatusOK), typeof(PayResources))]
            OK,
            [LocalizedDescription(nameof(PayResources.PayPrinterStatusPaperLow), typeof(PayResources))]
            PaperLow,
            [LocalizedDescription(nameof(PayResources.PayPrinterStatusNoPaper), typeof(PayResources))]
            NoPaper,
            [LocalizedDescription(nameof(PayResources.PayPrinterStatusPaperJam), typeof(PayResources))]
            PaperJam,
            [LocalizedDescription(nameof(PayResources.PayPrinterStatusOutOfOrder), typeof(PayResources))]
            OutOfOrder,
        }

        public enum ReconciliationType
        {
            /// <summary>
            /// SaleReconciliation is value 0 and the converter fallback; this enum has no
            /// DefaultValue attribute.
            /// </summary>
            SaleReconciliation,

            // Vyvolanie denného uzávierky
            AcquirerSynchronisation,
        }

        /// <summary>
        /// The numeric values follow the wire codes, Success being 0 and not the first member. The
        /// [DefaultValue] attribute names Failure, and the tolerant converter also falls back to
        /// Failure.
        /// </summary>
        [DefaultValue(Failure)]
        public enum Result
        {
            [LocalizedDescription(nameof(PayResources.PayTermResultFailure), typeof(PayResources))]
            Failure = 1,
            [LocalizedDescription(nameof(PayResources.PayTermResultSuccess), typeof(PayResources))]
            Success = 0,
            [LocalizedDescription(nameof(PayResources.PayTermResultPartial), typeof(PayResources))]
            Partial = 9,
        }

        public enum ResultCode
        {
            /// <summary>
            /// UNDEFINED is -1, so it does not clash with OK at 0; GetResultCode returns it when no
            /// code is present.
            /// </summary>
            [LocalizedDescription(nameof(PayResources.PayTermResultUNDEFINED), typeof(PayResources))]
            UNDEFINED = -1,

            [LocalizedDescription(nameof(PayResources.PayTermResultOK), typeof(PayResources))]
            OK = 0,
            /// <summary>
            /// The remaining codes fall in three hundreds bands: 100 to 111, 200 to 211 and 300 to
            /// 308.
            /// </summary>
            [LocalizedDescription(nameof(PayResources.PayTermResultUNAUTHORIZED), typeof(PayResources))]
            UNAUTHORIZED = 100,
            [LocalizedDescription(nameof(PayResources.PayTermResultINVALID_CONTENT_TYPE), typeof(PayResources))]
            INVALID_CONTENT_TYPE = 101,
            [LocalizedDescription(nameof(PayResources.PayTermResultINVALID_JSON), typeof(PayResources))]
            INVALID_JSON = 102,
            [LocalizedDescription(nameof(PayResources.PayTermResultEMPTY_BODY), typeof(PayResources))]
            EMPTY_BODY = 103,
            [LocalizedDescription(nameof(PayResources.PayTermResultUNKNOWN_REQUEST), typeof(PayResources))]
            UNKNOWN_REQUEST = 104,
            [LocalizedDescription(nameof(PayResources.PayTermResultMANDATORY_DATA_MISSING), typeof(PayResources))]
            MANDATORY_DATA_MISSING = 105,
            [LocalizedDescription(nameof(PayResources.PayTermResultANOTHER_REQUEST_BEING_PROCESSED), typeof(PayResources))]
            ANOTHER_REQUEST_BEING_PROCESSED = 106,
            [LocalizedDescription(nameof(PayResources.PayTermResultHTTP_METHOD_NOT_ALLOWED), typeof(PayResources))]
            HTTP_METHOD_NOT_ALLOWED = 107,
            [LocalizedDescription(nameof(PayResources.PayTermResultREQUEST_TYPE_NOT_ALLOWED), typeof(PayResources))]
            REQUEST_TYPE_NOT_ALLOWED = 108,
            [LocalizedDescription(nameof(PayResources.PayTermResultWRONG_TID), typeof(PayResources))]
            WRONG_TID = 109,
            [LocalizedDescription(nameof(PayResources.PayTermResultCURRENCY_NOT_ALLOWED), typeof(PayResources))]
            CURRENCY_NOT_ALLOWED = 110,
            [LocalizedDescription(nameof(PayResources.PayTermResultINVALID_AMOUNT), typeof(PayResources))]
            INVALID_AMOUNT = 111,
            [LocalizedDescription(nameof(PayResources.PayTermResultTIMEOUT), typeof(PayResources))]
            TIMEOUT = 200,
            [LocalizedDescription(nameof(PayResources.PayTermResultNOT_FOUND), typeof(PayResources))]
            NOT_FOUND = 201,
            [LocalizedDescription(nameof(PayResources.PayTermResultNO_REVERSIBLE_TRANSACTION_FOUND), typeof(PayResources))]
            NO_REVERSIBLE_TRANSACTION_FOUND = 202,
            [LocalizedDescription(nameof(PayResources.PayTermResultTRANSACTION_IS_NOT_REVERSIBLE), typeof(PayResources))]
            TRANSACTION_IS_NOT_REVERSIBLE = 203,
            [LocalizedDescription(nameof(PayResources.PayTermResultCANCELED_BY_USER), typeof(PayResources))]
            CANCELED_BY_USER = 204,
            [LocalizedDescription(nameof(PayResources.PayTermResultCARD_READ_ERROR), typeof(PayResources))]
            CARD_READ_ERROR = 205,
            [LocalizedDescription(nameof(PayResources.PayTermResultABORTED), typeof(PayResources))]
            ABORTED = 206,
            [LocalizedDescription(nameof(PayResources.PayTermResultCARD_READ_TIMEOUT), typeof(PayResources))]
            CARD_READ_TIMEOUT = 207,
            [LocalizedDescription(nameof(PayResources.PayTermResultNO_CONNECTION), typeof(PayResources))]
            NO_CONNECTION = 208,
            [LocalizedDescription(nameof(PayResources.PayTermResultNOT_ABORTABLE), typeof(PayResources))]
            NOT_ABORTABLE = 209,
            [LocalizedDescription(nameof(PayResources.PayTermResultPIN_TIMEOUT), typeof(PayResources))]
            PIN_TIMEOUT = 210,
            [LocalizedDescription(nameof(PayResources.PayTermResultPIN_ERROR), typeof(PayResources))]
            PIN_ERROR = 211,
            [LocalizedDescription(nameof(PayResources.PayTermResultHOST_REFUSED_GENERIC), typeof(PayResources))]
            HOST_REFUSED_GENERIC = 300,
            [LocalizedDescription(nameof(PayResources.PayTermResultWRONG_PIN), typeof(PayResources))]
            WRONG_PIN = 301,
            [LocalizedDescription(nameof(PayResources.PayTermResultEMPTY_HOST_RESPONSE), typeof(PayResources))]
            EMPTY_HOST_RESPONSE = 302,
            [LocalizedDescription(nameof(PayResources.PayTermResultTECHNICAL_REVERSAL), typeof(PayResources))]
            TECHNICAL_REVERSAL = 303,
            [LocalizedDescription(nameof(PayResources.PayTermResultPAYMENT_SWITCH_COMMUNICATION_ERROR), typeof(PayResources))]
            PAYMENT_SWITCH_COMMUNICATION_ERROR = 304,
            [LocalizedDescription(nameof(PayResources.PayTermResultPLACE_CALL), typeof(PayResources))]
            PLACE_CALL = 305,
            [LocalizedDescription(nameof(PayResources.PayTermResultSIGNATURE_NOT_VERIFIED), typeof(PayResources))]
            SIGNATURE_NOT_VERIFIED = 306,
            [LocalizedDescription(nameof(PayResources.PayTermResultCALL_SUPPORT), typeof(PayResources))]
            CALL_SUPPORT = 307,
            [LocalizedDescription(nameof(PayResources.PayTermResultEMV_DECLINED), typeof(PayResources))]
            EMV_DECLINED = 308,
        }

        [DefaultValue(MerchantCancel)]
        public enum ReversalReason
        {
            MerchantCancel,//Transákcia bola ukončená obchodníkom (karta zostáva vložená).
            CustCancel,//Transakcia bola ukončena obchodníkom (karta zostáva nevložená)
            Malfunction,//Zaplatenie nemôžu dokončiť kvôli technickým chybám.
            Unable2Compl,//Zaplatenie nemôžu dokončiť z ľubovoľných iných dôvodov.
        }

        [DefaultValue(Reboot)]
        public enum ServiceIdentification
        {
            /// <summary>
            /// požiadavka na reštart zariadenia
            /// </summary>
            Reboot,
        }

        /// <summary>
        /// There is no DefaultValue attribute here; Debit is value 0 and is the fallback for an
        /// unknown name in PaymentTotals.
        /// </summary>
        public enum TransactionType
        {
            Debit, /* Debit transaction  */
            Credit, /* Credit transaction  */
            ReverseDebit, /*Reverse Debit transaction*/
            ReverseCredit, /* Reverse Credit transaction  */
            OneTimeReservation, /* One time reservation  */
            CompletedDeffered, /*IN STATS 	DEPRICATED_LATE_VOID Make it one time reservation with RESERVATION_TYPE = NORMAL */
            FirstReservation, /* First reservation transaction  */
            UpdateReservation, /* Update on reservation transaction  */
            CompletedReservation, /* Cancel Reservation transaction  */
            CashAdvance, /* Cash Advance transaction  */
            IssuerInstalment, /* AKA Internal Instalment */
            Declined, /* Transaction - Host decline  */
            Failed, /* Transaction Failure  */
            Award, /* Loyalty only debit transaction*/
            ReverseAward,
            Redemption,
            ReverseRedemption,
            Rebate,
            ReverseRebate,
        }
    }
}
