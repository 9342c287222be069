/*
 * Tracks one device's state: its type, codes and owning output device, on top of the connection,
 * readiness and event fields inherited from DeviceState. SetState updates those fields and raises
 * ChangeState only when something actually differs, with the output device as the sender. Copy and
 * CopyOkState produce detached snapshots. Static and instance helpers turn states into
 * "DeviceState" XML elements, optionally grouped under "DeviceStates" and wrapped in a
 * "POSManager" root with an XML declaration. The parsing methods read that layout back, defaulting
 * values that are absent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Galviren
{
    [System.Serializable]
    [DataContract]
    public class DeviceState4 : DeviceState
    {
        /// <summary>
        /// The hand-written ToXElement does not emit this flag. It appears only through the
        /// serializer attributes.
        /// </summary>
        [XmlElement("DeviceTestMode"), JsonProperty("deviceTestMode")]
        public bool DeviceTestMode;

        #region Attributes
        private DeviceType deviceType;
        /// <summary>
        /// Null until first read; the DeviceCodes getter then creates an empty list.
        /// </summary>
        private List<string> deviceCodes = null;
        #endregion Attributes

        public DeviceState4()
        { }

        /// <summary>
        /// Assigns the properties directly rather than through SetState, so no ChangeState event is
        /// raised during construction.
        /// </summary>
        public DeviceState4(DeviceType deviceType, List<string> deviceCodes, bool deviceConnected, bool deviceReadyToSale, string eventText, TraceEventType eventType, IOutputDevice outputDevice)
        {
            this.DeviceConnected = deviceConnected;
            this.DeviceReadyToSale = deviceReadyToSale;
            this.OutputDevice = outputDevice;

            this.DeviceReadyToSale = deviceReadyToSale;
            this.DeviceConnected = deviceConnected;
            this.DeviceCodes = deviceCodes;
            this.DeviceType = deviceType;
            this.EventText = eventText;
            this.EventType = eventType;
        }

        /// <summary>
        /// Excluded from XML and JSON. It is passed as the sender when ChangeState fires and may be
        /// null.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public IOutputDevice OutputDevice { get; set; } = null;

        /// <summary>
        /// Typ zařízení, do kterého se ukládají hodnoty.
        /// </summary>
        [XmlElement("DeviceType"), JsonProperty("deviceType")]
        public DeviceType DeviceType
        {
            get => this.deviceType;
            set => this.deviceType = value;
        }

        [XmlElement("DeviceCodes"), JsonProperty("deviceCodes")]
        public List<string> DeviceCodes
        {
            // Never returns null. Assigning null simply makes the next read create and keep a new
            // empty list.
            get
            {
                if (this.deviceCodes == null)
                {
                    this.deviceCodes = new List<string>();
                }
                return this.deviceCodes;
            }
            set => this.deviceCodes = value;
        }

        /// <summary>
        /// Nastaví stav pro STA
        /// </summary>
        /// <param name="message"></param>
        /// <param name="type"></param>
        public void SetState(string message, TraceEventType type)
        {
            // Keeps the current connected and ready flags and changes only the message and event
            // type.
            SetState(message, type, this.DeviceConnected, this.DeviceReadyToSale);
        }
        /// <summary>
        /// Nastaví stav pro STA
        /// </summary>
        /// <param name="message"></param>
        /// <param name="type"></param>
        public void SetState(string message, TraceEventType type, bool connected, bool readyToSale)
        {
            // The event is raised only if a flag, the type or the text differs. When the current
            // text is empty, a change means the new message is non-empty. Otherwise the texts are
            // compared ignoring case, with a null message treated as empty. Example: current
            // "Error" and new "ERROR", with the same type and flags, counts as no change, and the
            // text stays "Error".
            if (this.DeviceReadyToSale != readyToSale
                || this.DeviceConnected != connected
                || this.EventType != type || (string.IsNullOrEmpty(this.EventText) ? !string.IsNullOrEmpty(message) : !this.EventText.Equals(message ?? string.Empty, System.StringComparison.CurrentCultureIgnoreCase))
                )
            {
                this.EventText = message;
                this.EventType = type;
                this.DeviceConnected = connected;
                this.DeviceReadyToSale = readyToSale;
                // The fields are updated before notifying, so handlers read the new state.
                this.OnChangeState();
            }
        }

        public void SetStateOk()
        {
            // The OK state means no message, Information type, connected and ready to sale.
            SetState(null, TraceEventType.Information, true, true);
        }

        public virtual void OnChangeState()
        {
            // The event passes the OutputDevice as sender, which may be null.
            this.ChangeState?.Invoke(this.OutputDevice, this);
        }

        public delegate void ChangeStateHandler(IOutputDevice sender, DeviceState4 state);

        public event ChangeStateHandler ChangeState;


        #region ICloneable
        public DeviceState4 Copy()
        {

            // The codes are copied into a new list so later edits to either object's list do not
            // affect the other. The copy gets no OutputDevice and no ChangeState subscribers.
            DeviceState4 ret = new ()
            {
                DeviceConnected = this.DeviceConnected,
                DeviceReadyToSale = this.DeviceReadyToSale,
                EventText = this.EventText,
                EventType = this.EventType,
                deviceType = this.deviceType,
                deviceCodes = new List<string>(this.DeviceCodes),
            };
            ret.SetState(this.EventText, this.EventType);
            return ret;
        }
        public DeviceState4 CopyOkState()
        {
            // The OK state is applied only to the copy, so this object and its subscribers are
            // untouched.
            var ret = this.Copy();
            ret.SetStateOk();
            return ret;
        }
        #endregion ICloneable


        /// <summary>
        /// Vrací XML z List(DeviceState).
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static string ToXml(List<DeviceState4> list)
        {
            return GetXml(ToXElement(list));
        }

        /// <summary>
        /// Vytvoří XElemet s daty List(DeviceState).
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static XElement ToXElement(List<DeviceState4> list)
        {
            // A null list yields an empty "DeviceStates" element, and null items are skipped.
            var xmlList = new XElement("DeviceStates");
            if (list != null)
            {
                foreach (var itemState in list)
                {
                    if (itemState != null)
                    {
                        xmlList.Add(itemState.ToXElement());
                    }
                }
            }
            return xmlList;
        }

        /// <summary>
        /// Vrací objekt List(DeviceState) z parametru format XML.
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static List<DeviceState4> ToDeviceStates4(string xml)
        {
            // Empty input returns an empty list without parsing; malformed XML makes
            // XElement.Parse throw. Each element found is converted by ToDeviceState4(XElement),
            // and null results are dropped.
            List<DeviceState4> ret = new();
            if (string.IsNullOrEmpty(xml))
            {
                return ret;
            }

            XElement element = XElement.Parse(xml);

            var data = new[] { element }.Select(root => new
            {
                DeviceStates = root.ElementElements("DeviceStates").Select(f => ToDeviceState4(f))
            }).FirstOrDefault();
            if (data == null)
            {
                return ret;
            }

            ret = data.DeviceStates.Where(x => x != null).ToList();
            return ret;
        }

        /// <summary>
        /// Vrací reprezentaci objektu ve formátu XML.
        /// </summary>
        /// <returns></returns>
        public string ToXml()
        {
            return GetXml(this.ToXElement());
        }

        /// <summary>
        /// Vrací reprezentaci objektu ve formátu XElement.
        /// </summary>
        /// <returns></returns>
        public XElement ToXElement()
        {
            // Layout: connected and ready flags, DeviceType and EventType as integers, EventText
            // only when non-empty, and Codes only when there are any. ToDeviceState4(XElement)
            // reads back exactly these names.
            XElement ret = new XElement("DeviceState");

            ret.Add(new XElement("DeviceConnected", this.DeviceConnected));
            ret.Add(new XElement("DeviceReadyToSale", this.DeviceReadyToSale));
            ret.Add(new XElement("DeviceType", (int)this.DeviceType));

            if (!string.IsNullOrEmpty(this.EventText))
            {
                ret.Add(new XElement("EventText", this.EventText));
            }

            ret.Add(new XElement("EventType", (int)this.EventType));

            // The lazy getter means DeviceCodes is never null here, so only the count decides. The
            // codes are stored as a single string joined with ";".
            if (this.DeviceCodes != null && this.DeviceCodes.Count > 0)
            {

                ret.Add(new XElement("Codes",
                    ToolsLocal.Join(this.DeviceCodes, ";")
                    ));
            }

            return ret;
        }

        /// <summary>
        /// Vrací objekt DeviceState z parametru format XML.
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static DeviceState4 ToDeviceState4(string xml)
        {
            // Takes the first child of the parsed root, matching ToXml's output where the
            // "DeviceState" element sits inside the "POSManager" root. Empty input returns null.
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }

            XElement element = XElement.Parse(xml);
            if (element == null)
            {
                return null;
            }

            return element.Elements().Select(f => ToDeviceState4(f)).FirstOrDefault();
        }

        /// <summary>
        /// Vrací objekt DeviceState z parametru format XML.
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static DeviceState4 ToDeviceState4(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            // A missing DeviceType becomes 0 and a missing EventType becomes Information. The
            // Codes text is split back into the list by SplitToString.
            var data = new[] { element }.Select(f => new
            {
                DeviceConnected = f.ElementValueBool("DeviceConnected", false),
                DeviceReadyToSale = f.ElementValueBool("DeviceReadyToSale", false),
                DeviceType = f.ElementValueInt("DeviceType"),
                EventText = f.ElementValue("EventText", false),
                EventType = f.ElementValueInt("EventType"),
                Codes = f.ElementValue("Codes", false)
            }).FirstOrDefault();
            if (data == null)
            {
                return null;
            }

            DeviceState4 ret = new DeviceState4()
            {
                DeviceCodes = data.Codes.SplitToString(),
                EventType = (TraceEventType)(data.EventType == null ? (int)TraceEventType.Information : data.EventType.Value),
                EventText = data.EventText,
                DeviceType = (DeviceType)(data.DeviceType == null ? 0 : data.DeviceType.Value),
                DeviceConnected = data.DeviceConnected,
                DeviceReadyToSale = data.DeviceReadyToSale

            };
            return ret;
        }

        /// <summary>
        /// Vrací reprezentaci elementu ve formátu XML.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static string GetXml(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            // Wraps the element in a "POSManager" root and serializes it without indentation. An
            // XML declaration followed by a newline is prepended when the text lacks one.
            XElement rootElement = new XElement("POSManager", element);

            string result = rootElement.ToString(SaveOptions.DisableFormatting);
            if (result.IndexOf("<?xml") < 0)
            {
                result = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + result;
            }

            return result;
        }
    }
}
