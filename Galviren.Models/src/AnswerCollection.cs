/*
 * Gathers answers and turns them into a "dsOdpoved" XML text in the windows-1250 code page. Null
 * answers are dropped on the way in, and a flag lets callers skip an add. GetString builds one
 * "odpoved" element per answer in a fixed child order. EET, eKasa, payment and scale data come
 * from the answer, or from the passed bill when the answer has none. Save writes that text to a
 * file.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace Galviren;
    /// <summary>
    /// Kolekcia odpovedi na prikaz.
    /// </summary>
    [XmlRoot("dsOdpoved")]
    public class AnswerCollection : List<Answer>
    {
        /// <summary>
        /// Inside this class, this.Add resolves to the hiding overload below, so a true flag still
        /// goes through its null check.
        /// </summary>
        public void Add(Answer odpoved, bool add)
        {
            if (add)
            {
                this.Add(odpoved);
            }
        }

        /// <summary>
        /// The new keyword only hides List.Add. Calls made through a List&lt;Answer&gt; or
        /// ICollection&lt;Answer&gt; reference reach base.Add directly and skip this null check.
        /// </summary>
        public new void Add(Answer odpoved)
        {
            if (odpoved == null)
            {
                return;
            }
            base.Add(odpoved);
        }

        public void Save(string fileName, Bill bill)
        {
            string xml = GetString(bill); 
            // The bytes are written in code page 1250, which matches the encoding named in the
            // declaration that GetString prepends.
            File.WriteAllText(fileName, xml, System.Text.Encoding.GetEncoding(1250));
        }

        public string GetString(Bill bill)
        {
            XElement xmlContent = new XElement("dsOdpoved");

            foreach (var item in this)
            {
                // A null Time yields an empty "cas" element. For server and zariadenie, the Answer
                // getters return true when nothing was set, so these elements are never empty.
                XElement node = new XElement("odpoved",
                    new XElement("chyba", item.IsError),
                    new XElement("chybaLevel", item.ErrorLevel),
                    new XElement("cas", item.Time?.ToString("yyyy-MM-ddTHH:mm:ss")),
                    new XElement("cisloUctenky", item.BillNoStr),
                    new XElement("popis", item.Message),
                    new XElement("data", item.Data),
                    new XElement("prikaz", item.FullCommandText),
                    new XElement("server", item.ServerIsOn),
                    new XElement("zariadenie", item.DeviceIsReady),
                    new XElement("verzia", item.Version)
                );

                // The Answer getter falls back to DayReportInfo.JournalStateInfo when no journal
                // state was set directly. Each journal element is added only when its state has a
                // value.
                if (item.JournalStateInfo != null)
                {
                    if (item.JournalStateInfo.TextMemoryState != null)
                    {
                        node.Add(new XElement("textovyZurnal", item.JournalStateInfo.TextMemoryState.Value));
                    }
                    if (item.JournalStateInfo.BinaryMemoryState != null)
                    {
                        node.Add(new XElement("binarnyZurnal", item.JournalStateInfo.BinaryMemoryState.Value));
                    }
                }

                // Data on the answer wins over the bill's data. With a null bill and no answer
                // data, the x-fik and x-bkp elements are skipped.
                EETData eetData = item.EETData != null ? item.EETData : (bill != null ? bill.EETData : null);
                if (eetData != null)
                {
                    node = ToolsLocal.AddElement(node, "x-fik", eetData.FIK);
                    node = ToolsLocal.AddElement(node, "x-bkp", eetData.BKP);
                }

                EKasaData eKasaData = item.EKasaData != null ? item.EKasaData : (bill != null ? bill.EKasaData : null);
                if (eKasaData != null)
                {
                    node = ToolsLocal.AddElement(node, "x-uid", eKasaData.UID);
                    node = ToolsLocal.AddElement(node, "x-okp", eKasaData.OKP);
                }

                PayData payData = item.PayData ?? bill?.PayData;
                if (payData != null)
                {
                    node.Add(PayData.Get(payData));
                }

                ScaleData scaleData = item.ScaleData ?? bill?.ScaleData;
                if (scaleData != null)
                {
                    node.Add(ScaleData.Get(scaleData));
                }

                // ak su naplnene aj udaje o uctence, tak ich tiez vratime v odpovedi
                if (bill != null)
                {
                    // This element goes into the root, not the answer node. Because it sits inside
                    // the loop, it appears once before every answer, so three answers give three
                    // copies.
                    var billDocNumberNode = Bill.GetBillDocNumberAndInfoElement(bill);
                    if (billDocNumberNode != null)
                    {
                        xmlContent.Add(billDocNumberNode);
                    }
                }

                // The answer node is appended after any bill element added for it, which keeps the
                // per-answer order bill-then-answer.
                xmlContent.Add(node);
            }

            // The encoding in the declaration is fixed text prepended to the output; Save writes
            // the file in that code page.
            return "<?xml version=\"1.0\" encoding=\"windows-1250\"?>\r\n" + xmlContent.ToString();
        }
    }
