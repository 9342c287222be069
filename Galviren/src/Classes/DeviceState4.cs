/*
 * Holds the connection, sale-readiness and message state of one output device, and converts such
 * states to and from XML. ChangeState is raised only when a SetState call actually alters one of
 * those values; SetStateOk, CopyOkState and the two-argument SetState all go through the
 * four-argument SetState, which compares first and then calls OnChangeState. Copy and CopyOkState
 * produce copies with their own code list and no subscribers. The ToXElement overloads write one
 * DeviceState element per state, and GetXml wraps that in a POSManager root with an XML
 * declaration; ToDeviceState4 and ToDeviceStates4 read that shape back.
 */
using Galviren.Classes.ProcessingData;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Tools;

namespace Galviren.Classes
{
    /// <summary>
    /// Stav zařízení
    /// </summary>
    [Serializable()]
    [ComVisibleAttribute(false)]
    public class DeviceState4
    {
        /// <summary>
        /// Delegát změny stavu zařízení
        /// </summary>
        /// <param name="sender">Volič</param>
        /// <param name="state">Stav zařízení</param>
        public delegate void ChangeStateHandler(OutputDevice sender, DeviceState4 state);

        /// <summary>
        /// Budálost při změně stavu zařízení
        /// </summary>
        [field: NonSerialized]
        public event ChangeStateHandler ChangeState;

        /// <summary>
        /// Nastavuje zda je zařízení v režimu testu
        /// </summary>
        public bool DeviceTestMode;

        private bool deviceConnected;
        private bool deviceReadyToSale;
        private DeviceType deviceType;
        /// <summary>
        /// Created lazily by the DeviceCodes getter, so it stays null until it is first read or
        /// assigned.
        /// </summary>
        private List<string> deviceCodes;
        private string eventText = "";
        private TraceEventType eventType = TraceEventType.Information;
        /// <summary>
        /// Konstruktor
        /// </summary>

        public DeviceState4()
        {

        }

        /// <summary>
        /// Konstruktor pro kopii
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="deviceCodes"></param>
        /// <param name="deviceConnected"></param>
        /// <param name="deviceReadyToSale"></param>
        /// <param name="eventText"></param>
        /// <param name="eventType"></param>
        /// <param name="outputDevice"></param>
        public DeviceState4(DeviceType deviceType, List<string> deviceCodes, bool deviceConnected, bool deviceReadyToSale, string eventText, TraceEventType eventType, OutputDevice outputDevice)
        {
            this.DeviceConnected = deviceConnected;
            this.DeviceReadyToSale = deviceReadyToSale;
            this.OutputDevice = outputDevice;
            this.DeviceReadyToSale = deviceReadyToSale;
            this.DeviceConnected = deviceConnected;
            this.DeviceCodes = deviceCodes;
            this.DeviceType = deviceType;
            this.EventText = eventText;
            this.eventType = eventType;

        }

        /// <summary>
        /// Reference na výstupní zařízení
        /// </summary>
        public OutputDevice OutputDevice { get; set; }

        /// <summary>
        /// Zařízení je připojeno
        /// </summary>
        public bool DeviceConnected { set { this.deviceConnected = value; } get { return this.deviceConnected; } }
        /// <summary>
        /// Zařízení je připraveno k prodeji
        /// </summary>
        public bool DeviceReadyToSale { set { this.deviceReadyToSale = value; } get { return this.deviceReadyToSale && this.DeviceConnected; } }
        /// <summary>
        /// Informace o stavu zařízení
        /// </summary>
        public string EventText { set { this.eventText = value; } get { return this.eventText; } }
        /// <summary>
        /// TypInfomrace o stavu zařízení
        /// </summary>
        public TraceEventType EventType { set { this.eventType = value; } get { return this.eventType; } }
        /// <summary>
        /// Typ zařízení
        /// </summary>
        public DeviceType DeviceType
        { set { this.deviceType = value; } get { return this.deviceType; } }
        /// <summary>
        /// Kody sériové a fiskální
        /// </summary>
        public List<string> DeviceCodes
        {
            // The getter never returns null: a missing list is replaced by a new empty one that is
            // kept, so callers can add codes directly to the returned list.
            get
            {
                if (deviceCodes == null)
                    this.deviceCodes = new List<string>();
                return this.deviceCodes;
            }
            set { this.deviceCodes = value; }
        }

        /// <summary>
        /// Set state
        /// </summary>
        /// <param name="message"></param>
        /// <param name="type"></param>
        public void SetState(string message, TraceEventType type)
        {
            // Keeps the current flags, so only a different message or event type can raise
            // ChangeState through this overload.
            this.SetState(message, type, this.DeviceConnected, this.DeviceReadyToSale);
        }

        /// <summary>
        /// Set state
        /// </summary>
        /// <param name="message"></param>
        /// <param name="type"></param>
        public void SetState(string message, TraceEventType type, bool connected, bool readyToSale)
        {
            // A change is detected when a flag, the type or the text differs. Text is compared
            // case-insensitively in the current culture, and null and empty count as equal.
            // Example: with stored text "Paper out" and a call passing "PAPER OUT" with the same
            // type and flags, nothing is assigned and no event fires. readyToSale is compared with
            // the DeviceReadyToSale getter, which is false whenever the device is disconnected.
            if (this.DeviceReadyToSale != readyToSale || this.DeviceConnected != connected || this.EventType != type || (string.IsNullOrEmpty(this.EventText) ? !string.IsNullOrEmpty(message) : !this.EventText.Equals(message ?? string.Empty, StringComparison.CurrentCultureIgnoreCase)))
            {
                this.EventText = message;
                this.EventType = type;
                this.DeviceConnected = connected;
                this.DeviceReadyToSale = readyToSale;
                // The event fires only after all four values are assigned, so handlers see the
                // complete new state.
                this.OnChangeState();
            }
        }


        /// <summary>
        /// Set state ok
        /// </summary>
        public void SetStateOk()
        {
            // Sets null text, Information, connected and ready. Repeating the call on a state that
            // is already OK with empty text raises no event.
            SetState(null, TraceEventType.Information, true, true);
        }

        /// <summary>
        /// On change state
        /// </summary>
        public virtual void OnChangeState()
        {
            // Handlers receive OutputDevice as the sender, which is null for states built with the
            // parameterless constructor or by Copy.
            this.ChangeState?.Invoke(this.OutputDevice, this);
        }

        /// <summary>
        /// Copy all but not refer
        /// </summary>
        public DeviceState4 Copy()
        {
            // Fields are assigned directly, so no event is raised. The code list is a new list, so
            // editing the copy's codes leaves the original untouched. OutputDevice, DeviceTestMode
            // and ChangeState subscribers are not carried over.
            DeviceState4 retVal = new DeviceState4();
            retVal.deviceConnected = this.deviceConnected;
            retVal.deviceReadyToSale = this.deviceReadyToSale;
            retVal.eventText = this.eventText;
            retVal.eventType = this.eventType;
            retVal.deviceType = this.deviceType;
            retVal.deviceCodes = new List<string>(this.DeviceCodes);
            retVal.SetState(this.EventText, this.eventType);
            return retVal;
        }

        /// <summary>
        /// Copy all but not refer
        /// </summary>
        public DeviceState4 CopyOkState()
        {
            // The copy has no subscribers, so switching it to the OK state notifies nobody; device
            // type and codes stay those of the original.
            DeviceState4 retVal = Copy();
            retVal.SetStateOk();
            return retVal;
        }

        /// <summary>
        /// Serialize to xml
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static string ToXml(List<DeviceState4> list)
        {
            return GetXml(ToXElement(list));
        }

        /// <summary>
        /// Serialize to element
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static XElement ToXElement(List<DeviceState4> list)
        {
            // A null list yields an empty DeviceStates element, and null entries are skipped
            // rather than written.
            XElement retVal = new XElement("DeviceStates");
            if (list != null)
            {
                foreach (DeviceState4 state in list)
                {
                    if (state != null)
                        retVal.Add(state.ToXElement());
                }
            }
            return retVal;
        }

        /// <summary>
        /// Deserialize from text
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static List<DeviceState4> ToDeviceStates4(string xml)
        {
            var retVal = new List<DeviceState4>();
            if (string.IsNullOrEmpty(xml))
                return retVal;
            // XElement.Parse throws on malformed text; only null or empty input is answered with
            // an empty list.
            XElement x = XElement.Parse(xml);
            // Text written by ToXml(list) has a POSManager root holding DeviceStates, which holds
            // one DeviceState element per state; each element the helper yields is read by
            // ToDeviceState4(XElement).
            var result = new[] { x }.Select(root => new { DeviceStates = root.ElementElements("DeviceStates").Select(f => ToDeviceState4(f)) })
                               .FirstOrDefault();
            if (result == null)
                return retVal;
            retVal = result.DeviceStates.Where((state) => state != null).ToList();
            return retVal;
        }

        /// <summary>
        /// Serialize to xml
        /// </summary>
        /// <returns></returns>
        public string ToXml()
        {
            return GetXml(ToXElement());
        }

        /// <summary>
        /// Serialize to element
        /// </summary>
        /// <returns></returns>
        public XElement ToXElement()
        {
            // Booleans are written as true/false text and both enums as integer values. EventText
            // and Codes are omitted when empty, and codes are joined with semicolons, so ["A1",
            // "F9"] becomes A1;F9. DeviceReadyToSale is written through its getter, so a state
            // that is ready but disconnected is stored as not ready.
            XElement retVal = new XElement("DeviceState");
            retVal.Add(new XElement("DeviceConnected", this.DeviceConnected));
            retVal.Add(new XElement("DeviceReadyToSale", this.DeviceReadyToSale));
            retVal.Add(new XElement("DeviceType", (int)this.DeviceType));
            if (!string.IsNullOrEmpty(this.EventText))
                retVal.Add(new XElement("EventText", this.EventText));
            retVal.Add(new XElement("EventType", (int)this.EventType));
            if (this.DeviceCodes != null && this.DeviceCodes.Count > 0)
                retVal.Add(new XElement("Codes", this.DeviceCodes.Join(";")));
            return retVal;
        }

        /// <summary>
        /// Deserialize from text
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static DeviceState4 ToDeviceState4(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            XElement x = XElement.Parse(xml);
            if (x == null)
                return null;
            // The root is expected to be the POSManager wrapper from ToXml(); only its first child
            // element is converted, and a root with no children gives null.
            return x.Elements().Select(f => ToDeviceState4(f)).FirstOrDefault();
        }

        /// <summary>
        /// Serialize to element
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static DeviceState4 ToDeviceState4(XElement element)
        {
            if (element == null)
                return null;
            var result = new[] { element }
                .Select(f => new
                {
                    DeviceState = new
                    {
                        DeviceConnected = f.ElementValueBool("DeviceConnected", false),
                        DeviceReadyToSale = f.ElementValueBool("DeviceReadyToSale", false),
                        DeviceType = f.ElementValueInt("DeviceType"),
                        EventText = f.ElementValue("EventText", false),
                        EventType = f.ElementValueInt("EventType"),
                        Codes = f.ElementValue("Codes", false),
                    }
                }).FirstOrDefault();
            if (result == null || result.DeviceState == null)
                return null;
            // Missing DeviceType falls back to 0 and missing EventType to
            // TraceEventType.Information.
            var retVal = new DeviceState4() { DeviceCodes = result.DeviceState.Codes.SplitToString(), EventType = (TraceEventType)(result.DeviceState.EventType ?? (int)TraceEventType.Information), EventText = result.DeviceState.EventText, DeviceType = (DeviceType)(result.DeviceState.DeviceType ?? 0), DeviceConnected = result.DeviceState.DeviceConnected, DeviceReadyToSale = result.DeviceState.DeviceReadyToSale };
            return retVal;
        }

        /// <summary>
        /// Get package xml printer data
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static string GetXml(XElement element)
        {
            if (element == null)
                return null;
            // XElement.ToString never emits a declaration, so a UTF-8 declaration is prepended; a
            // null element gives null rather than an empty wrapper.
            XElement retVal = new XElement("POSManager", element);
            string text = retVal.ToString(SaveOptions.DisableFormatting);
            if (text.IndexOf("<?xml") < 0)
            {
                text = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + text;
            }
            return text;
        }
    }
}
