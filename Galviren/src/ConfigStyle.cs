/*
 * Keeps three nullable size and location pairs plus a KelpDBGuid string, persisting them as XML
 * under the temp folder. Load reads the file through Tools.Xml.Serialization and falls back to a
 * default instance, and Save writes the same type back, so the two round-trip one ConfigStyle.
 */
using Galviren.Core;
using System;
using System.Drawing;
using System.IO;

namespace Galviren
{
	public class ConfigStyle
	{
		private static string configFileRawName = "POSManagerStyle.xml";
		
		private Size? frontSize;
		private Point? frontLocation;
		private Size? configFormSize;
		private Point? configFormLocation;
		private Size? logsSize;
		private Point? logsLocation;

		public static string ConfigFileRawName
		{
			get { return configFileRawName; }
			set { configFileRawName = value; }
		}
		public static string ConfigFileFullName
		{
			get
			{
				// The folder is POSManagerClient when GlobalGalviren.Embedded is true and
				// POSManagerServer otherwise. The country code is joined straight onto the raw
				// name with no separator, giving Temp\POSManagerClient\<code>POSManagerStyle.xml.
				return Path.Combine(Path.GetTempPath(),
						string.Format(@"POSManager{2}\{0}{1}",
						Country.CodeForPaths,
						ConfigFileRawName,
						GlobalGalviren.Embedded ? "Client" : "Server"));
			}
		}
		public static ConfigStyle Load(string filePath)
		{
			try
			{
				object config = Tools.Xml.Serialization.Serialization.Deserialize(filePath, typeof(ConfigStyle));
				// A null result and any exception both produce a new default instance, so callers
				// never get null and an unreadable file just resets the layout.
				if (config == null)
					return new ConfigStyle();
				return (ConfigStyle)config;
			}
			catch (Exception ex)
			{
				return new ConfigStyle();
			}
		}
		public static ConfigStyle Load()
		{
			return ConfigStyle.Load(ConfigStyle.ConfigFileFullName);
		}
		public void Save(string filePath)
		{
			FileInfo info = new FileInfo(filePath);
			// The temp subfolder may not exist on the first save, so it is created first; errors
			// here are not caught.
			if (!info.Directory.Exists)
				info.Directory.Create();
			var doc = Tools.Xml.Serialization.Serialization.Serialize(this, typeof(ConfigStyle));
			doc.Save(filePath);
		}
		public void Save()
		{
			Save(ConfigFileFullName);
		}

		public Size? FrontSize
		{
			get { return frontSize; }
			set { frontSize = value; }
		}
		public Point? FrontLocation
		{
			get { return frontLocation; }
			set { frontLocation = value; }
		}
		public Size? ConfigFromSize
		{
			get { return configFormSize; }
			set { configFormSize = value; }
		}
		public Point? ConfigFromLocation
		{
			get { return configFormLocation; }
			set { configFormLocation = value; }
		}
		public Size? LogsSize
		{
			get { return logsSize; }
			set { logsSize = value; }
		}
		public Point? LogsLocation
		{
			get { return logsLocation; }
			set { logsLocation = value; }
		}
		public string KelpDBGuid { get; set; }
	}
}
