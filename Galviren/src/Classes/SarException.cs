/*
 * Converts arbitrary objects, including exceptions and their attached data, into a list of log
 * text lines without letting conversion errors escape. Each item goes to ObjToStr, which logs
 * strings as they are and serializes other objects with the Tools serializer. When serialization
 * fails it falls back to a trace listener's text output, and each text is capped at 100000
 * characters. For exceptions it then appends the Exception.Data entries, and for
 * Tools.MessageException the CustomData entries, each converted one level deep. Failures become
 * lines of error text rather than thrown exceptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Tools.Xml.Serialization;

namespace Galviren.Classes
{

    /// <summary>
    /// Umožňuje převod data exceptionu na string.
    /// </summary>
    [ComVisibleAttribute(false)]
    [Serializable]
    public class SarException
    {

        /// <summary>
        /// Převede data v objektu exceptionu do serializovaného textu.
        /// </summary>
        /// <param name="data">Vstupní data, jejihž text má být vrácen</param>
        /// <returns>Obsah v textové době</returns>
        public static List<string> LogDataToString(List<object> data)
        {
            // Null or empty input returns an empty list without reaching the array overload.
            if (data == null || data.Count < 1)
                return new List<string>();
            return SarException.LogDataToString(data.ToArray());
        }

        /// <summary>
        /// Převede data v objektu exceptionu do serializovaného textu.
        /// </summary>
        /// <param name="data">Vstupní data, jejihž text má být vrácen</param>
        /// <returns>Obsah v textové době</returns>
        public static List<string> LogDataToString(object[] data)
        {
            List<string> retVal = new List<string>();
            int itemNo = 0;
            // A null array is treated as empty. itemNo is the item's position, used in error lines
            // when the item's own text cannot be obtained.
            foreach (object o in data ?? new object[0])
            {
                try
                {
                    retVal.AddRange(SarException.ObjToStr(o, itemNo++, true, true));
                }
                catch (Exception e)
                {
                    // If one item fails, its message and stack trace are added and conversion
                    // continues with the next item.
                    retVal.Add(e.Message + " at " + e.StackTrace);
                }
            }
            return retVal;
        }

        private static List<string> ObjToStr(object o, int itemNo, bool logExceptionData, bool logMessageExceptionCustomData)
        {
            List<string> logText = new List<string>();
            try
            {
                bool converted = false;
                try
                {
                    if (o != null)
                    {
                        string txt = "";
                        // Strings are logged unchanged; other objects are serialized by their
                        // runtime type.
                        if (o.GetType() == typeof(string))
                            txt += o.ToString();
                        else
                            txt += Serialization.SerializeToStr(o, o.GetType());
                        // The cap applies to each text separately, so one item can still yield
                        // several lines of up to that size.
                        if (txt != null && txt.Length > 100000)
                            txt = txt.Substring(0, 100000);
                        logText.Add(txt);
                        converted = true;
                    }
                }
                catch (Exception e)
                {

                }
                // Reached for null items and when serialization threw. The listener writes the
                // object's ToString text into the StringBuilder, so a null item adds an empty
                // line.
                if (!converted)
                {
                    TextWriterTraceListener writer = new TextWriterTraceListener();
                    StringBuilder txt = new StringBuilder();
                    writer.Writer = new StringWriter(txt);
                    writer.Write(o);
                    string simpletext = txt.ToString();
                    if (simpletext != null && simpletext.Length > 100000)
                        simpletext = simpletext.Substring(0, 100000);
                    logText.Add(simpletext);
                }
            }
            catch (Exception e)
            {
                // Null items produce no error line.
                if (o == null)
                    return logText;
                try
                {
                    // If the item's ToString itself throws, the inner catch falls back to the item
                    // number.
                    logText.Add("Error data broken:" + o.ToString() + "\n" + e.Message + "\n");
                }
                catch (Exception eOo)
                {
                    logText.Add("Error data broken:" + itemNo.ToString() + "\n" + e.Message + "\n");
                }
            }
            // Each Exception.Data entry gets a header named after its key, or after its index if
            // the key's ToString throws, followed by the value's lines. Values are converted with
            // both expansions off, so an exception stored there is not expanded further.
            if (logExceptionData && o is Exception)
            {
                Exception ex = o as Exception;
                try
                {
                    int idataNo = 0;
                    if (ex.Data != null)
                    {
                        foreach (object ko in ex.Data.Keys)
                        {
                            object vo = ex.Data[ko];
                            string name = idataNo.ToString();
                            idataNo++;
                            try
                            {
                                name = ko.ToString();
                            }
                            catch (Exception e) { }
                            logText.Add(string.Format("Data {0} of Exception object: \n", name));
                            logText.AddRange(SarException.ObjToStr(vo, itemNo, false, false));
                        }
                    }
                }
                catch (Exception e)
                {
                    if (o == null)
                        return logText;
                    try
                    {
                        logText.Add("Error data broken:" + o.ToString() + "\n" + e.Message + "\n");
                    }
                    catch (Exception eOo)
                    {
                        logText.Add("Error data broken:" + itemNo.ToString() + "\n" + e.Message + "\n");
                    }
                }
            }
            // An object that is both an Exception and a Tools.MessageException gets both sections,
            // Data first. CustomData entries are named by their own ToString text, falling back to
            // the index.
            if (logMessageExceptionCustomData && o is Tools.MessageException)
            {
                Tools.MessageException ex = o as Tools.MessageException;
                try
                {
                    int idataNo = 0;
                    if (ex.CustomData != null)
                    {
                        foreach (object vo in ex.CustomData)
                        {
                            object ko = vo;
                            string name = idataNo.ToString();
                            idataNo++;
                            try
                            {
                                name = vo.ToString();
                            }
                            catch (Exception e) { }
                            logText.Add(string.Format("Data {0} of Exception object: \n", name));
                            // Each CustomData entry is logged in full, without expanding its own
                            // CustomData again.
                            logText.AddRange(SarException.ObjToStr(ko, itemNo, false, false));
                        }
                    }
                }
                catch (Exception e)
                {
                    if (o == null)
                        return logText;
                    try
                    {
                        logText.Add("Error data broken:" + o.ToString() + "\n" + e.Message + "\n");
                    }
                    catch (Exception eOo)
                    {
                        logText.Add("Error data broken:" + itemNo.ToString() + "\n" + e.Message + "\n");
                    }
                }
            }
            return logText;
        }
    }
}
