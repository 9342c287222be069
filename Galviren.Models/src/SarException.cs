/*
 * Turns any log payload into a list of text lines. LogDataToString walks the items and hands each
 * one to ObjToStr. ObjToStr keeps strings as they are and serializes other objects; if the
 * serializer throws, it falls back to the object's trace-listener text. Each entry is capped at
 * 100000 characters. For exceptions it then adds every Data entry, and for MessageException every
 * CustomData entry, each under its own header and dumped one level deep.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using Tools;
using Tools.Xml.Serialization;
using Tools.ConvertObjects;
using Tools.ComponentModel;
using Galviren.Models;
using Galviren.Models.Properties;

namespace Galviren
{
	[Serializable]
	public class SarException
	{
		/// <summary>
		/// A null or empty list gives an empty list without calling the params overload.
		/// </summary>
		static public List<string> LogDataToString(List<object> data)
		{
			if (data == null || data.Count < 1)
				return new List<string>();

			return LogDataToString(data.ToArray());
		}

		static public List<string> LogDataToString(params object[] data)
		{
			var strData = new List<string>();

			int itemNo = 0;
			// A null array counts as empty. itemNo counts items from zero and only shows up in
			// error text, when an object's ToString also fails.
			foreach (object d in data ?? new object[0])
			{
				try
				{
					strData.AddRange(ObjToStr(d, itemNo++, true, true));
				}
				catch (Exception ex)
				{
					// A failure on one item is recorded as a line, and the loop goes on with the
					// next item.
					strData.Add(ex.Message + " at " + ex.StackTrace);
				}
			}
			return strData;
		}

		/// <summary>
		/// The two flags stop recursion: nested Data and CustomData entries are dumped with both
		/// off.
		/// </summary>
		static List<string> ObjToStr(object o, int itemNo, bool logExceptionData, bool logMessageExceptionCustomData)
		{
			var strData = new List<string>();

			if (o == null)
			{
				strData.Add("null\n");
				return strData;
			}

			try
			{
				// serialized stays false when the serializer throws, which sends the object to the
				// text-listener fallback below.
				bool serialized = false;
				try
				{
					if (o != null)
					{
						string s = "";
						if (o.GetType() == typeof(string))
							s += o.ToString();
						else
							s += Serialization.SerializeToStr(o, o.GetType());

						// Caps the entry at 100000 characters; shorter text is kept whole.
						if (s != null && s.Length > 100000)
							s = s.Substring(0, 100000);

						strData.Add(s);
						serialized = true;
					}
				}
				catch (Exception)
				{
				}

				if (!serialized)
				{
					// The trace listener writes the object's text form into strBuild through the
					// StringWriter.
					var textWriter = new TextWriterTraceListener();
					StringBuilder strBuild = new StringBuilder();
					textWriter.Writer = new StringWriter(strBuild);
					textWriter.Write(o);
					string s = strBuild.ToString();
					if (s != null && s.Length > 100000)
						s = s.Substring(0, 100000);
					strData.Add(s);
				}
			}
			catch (Exception upserr)
			{
				if (o == null)
					return strData;
				try
				{
					// If building the text fails, a broken-data line is added instead. It uses the
					// item number when the object's ToString throws too.
					strData.Add("Error data broken:" + o.ToString() + "\n" + upserr.Message + "\n");
				}
				catch (Exception)
				{
					strData.Add("Error data broken:" + itemNo.ToString() + "\n" + upserr.Message + "\n");
				}
			}

			if (logExceptionData && o is Exception)
			{
				var e = o as Exception;
				try
				{
					int n = 0;
					if (e.Data != null)
						foreach (object key in e.Data.Keys)
						{
							object d = e.Data[key];
							string n_Name = n.ToString();
							n++;
							// The header name is the key's text, or the entry's position when the
							// key is null or its ToString throws.
							try { n_Name = key?.ToString() ?? n_Name; }
							catch (Exception) { }
							strData.Add(string.Format("Data {0} of Exception object: \n", n_Name));
							// Both flags are passed as false, so a nested exception adds only its
							// own text and not its Data again.
							strData.AddRange(ObjToStr(d, itemNo, false, false));
						}
				}
				catch (Exception upserr)
				{
					if (o == null)
						return strData;
					try
					{
						strData.Add("Error data broken:" + o.ToString() + "\n" + upserr.Message + "\n");
					}
					catch (Exception)
					{
						strData.Add("Error data broken:" + itemNo.ToString() + "\n" + upserr.Message + "\n");
					}
				}
			}

			if (logMessageExceptionCustomData && o is MessageException)
			{
				var e = o as MessageException;
				try
				{
					int n = 0;
					if (e.CustomData != null)
						foreach (var d in e.CustomData)
						{
							object m = d;
							string n_Name = n.ToString();
							n++;
							// Here the header name comes from the CustomData entry itself, since
							// there is no key.
							try { n_Name = d?.ToString() ?? n_Name; }
							catch (Exception) { }
							strData.Add(string.Format("Data {0} of Exception object: \n", n_Name));
							strData.AddRange(ObjToStr(m, itemNo, false, false));
						}
				}
				catch (Exception upserr)
				{
					if (o == null)
						return strData;
					try
					{
						strData.Add("Error data broken:" + o.ToString() + "\n" + upserr.Message + "\n");
					}
					catch (Exception)
					{
						strData.Add("Error data broken:" + itemNo.ToString() + "\n" + upserr.Message + "\n");
					}
				}
			}

			return strData;
		}

	}

}
