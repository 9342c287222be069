/*
 * Collects odpoved answers and turns them into a dsOdpoved XML document declared as windows-1250,
 * either as a string or saved to a file. Each answer's fiscal, payment and scale data can be
 * filled from an optional bill. HandleMessage separately passes the error and warning texts of the
 * answers to GlobalGalviren.HandleException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Text;
using Tools;
using System.Runtime.InteropServices;

namespace Galviren.Classes.ProcessingData
{
    /// <summary>
    /// Reprezentuje kolekciu vsetkych odpovedi
    /// </summary>
    [XmlRoot("dsOdpoved")]
    [ComVisible(false)]
    public class AnswerCollection : List<odpoved>
    {
        /// <summary>
        /// Adds only when add is true, so callers can append conditionally in one call; a null
        /// answer is still ignored by the inner Add.
        /// </summary>
        public void Add(odpoved odpoved, bool add)
        {
            if (add)
            {
                this.Add(odpoved);
            }
        }

        /// <summary>
        /// Null answers are skipped silently. This method hides List.Add rather than overriding it,
        /// so code that holds the collection as a List&lt;odpoved&gt; calls the base method and can
        /// add null.
        /// </summary>
        public void Add(odpoved odpoved)
        {
            if (odpoved == null)
            {
                return;
            }
            base.Add(odpoved);
        }

        /// <summary>
        /// Ulozi kolekciu odpovedi v standardnom XML formate do noveho suboru.
        /// </summary>
        /// <param name="fileName">Cesta k suboru, aj s jeho nazvom.</param>
        public void Save(string fileName, Bill bill)
        {
            // The string already starts with a declaration naming windows-1250, so writing with
            // code page 1250 keeps the bytes consistent with that header; an existing file is
            // overwritten.
            var xml = this.GetString(bill);
            File.WriteAllText(fileName, xml, Encoding.GetEncoding(1250));
        }

        public string GetString(Bill bill)
        {
            // For an empty collection, the result is just the declaration and an empty dsOdpoved
            // element.
            XElement parent = new XElement("dsOdpoved");
            foreach (var answer in this)
            {
                // Each answer gets the same ten child elements in a fixed order; the time is
                // written to whole seconds with no fraction or time zone.
                XElement res = new XElement("odpoved",
                    new XElement("chyba", answer.IsError),
                    new XElement("chybaLevel", answer.ErrorLevel),
                    new XElement("cas", answer.Time.ToString("yyyy-MM-ddTHH:mm:ss")),
                    new XElement("cisloUctenky", answer.BillNoStr),
                    new XElement("popis", answer.Message),
                    new XElement("data", answer.Data),
                    new XElement("prikaz", answer.FullCommandText),
                    new XElement("server", answer.ServerIsOn),
                    new XElement("zariadenie", answer.DeviceIsReady),
                    new XElement("verzia", answer.Version)
                );

                // Journal state elements appear only for states that are set; missing states are
                // left out rather than written empty.
                if (answer.JournalStateInfo != null)
                {
                    if (answer.JournalStateInfo.TextMemoryState != null)
                    {
                        res.Add(new XElement("textovyZurnal", answer.JournalStateInfo.TextMemoryState.Value));
                    }
                    if (answer.JournalStateInfo.BinaryMemoryState != null)
                    {
                        res.Add(new XElement("binarnyZurnal", answer.JournalStateInfo.BinaryMemoryState.Value));
                    }
                }

                // Each data block prefers the answer's own value and falls back to the bill's, so
                // a bill's EET, eKasa, payment and scale data repeat in every answer that lacks
                // its own.
                EETData eetData = answer.EETData ?? bill?.EETData;
                if (eetData != null)
                {
                    res = res.AddElement("x-fik", eetData.FIK);
                    res = res.AddElement("x-bkp", eetData.BKP);
                }

                EKasaData eKasaData = answer.EKasaData ?? bill?.EKasaData;
                if (eKasaData != null)
                {
                    res = res.AddElement("x-uid", eKasaData.UID);
                    res = res.AddElement("x-okp", eKasaData.OKP);
                }

                PayData payData = answer.PayData ?? bill?.PayData;
                if (payData != null)
                {
                    res.Add(PayData.Get(payData));
                }

                ScaleData scaleData = answer.ScaleData ?? bill?.ScaleData;
                if (scaleData != null)
                {
                    res.Add(ScaleData.Get(scaleData));
                }

                // The bill's document number element goes into the parent, not into the answer,
                // and is added once per answer. A bill with two answers yields info, odpoved,
                // info, odpoved.
                if (bill != null)
                {
                    XElement billDocNumInfo = Bill.GetBillDocNumberAndInfoElement(bill);
                    if (billDocNumInfo != null)
                    {
                        parent.Add(billDocNumInfo);
                    }
                }
                parent.Add(res);
            }
            return $"<?xml version=\"1.0\" encoding=\"windows-1250\"?>\r\n" +
                parent.ToString();
        }

        #region Html message

        internal void HandleMessage(bool showMsg)
        {
            foreach (var answer in this)
            {
                // Only Error and Warning answers with a non-empty message are forwarded, each
                // wrapped in a MessageException that carries the answer's event type; all other
                // answers are ignored.
                if (answer.EventType == System.Diagnostics.TraceEventType.Error || answer.EventType == System.Diagnostics.TraceEventType.Warning)
                {
                    if (!string.IsNullOrEmpty(answer.Message))
                    {
                        GlobalGalviren.HandleException(new Tools.MessageException(answer.Message, answer.EventType), showMsg);
                    }
                }
            }
        }

        #endregion Html message
    }
}
