/*
 * Remembers sizes and positions of the front, configuration and log windows, plus a KelpDBGuid,
 * stored as XML through the Tools Serialization helpers. The default file sits under the temp
 * folder in a POSManager folder named with Country.CodeForPaths. Its name is prefixed Client in
 * embedded mode and Server otherwise, so the two modes keep separate layouts. Load never throws: a
 * missing, unreadable or empty file yields a new instance with every value null.
 */
using System;
using System.Drawing;
using System.IO;
using Galviren.Core;
using Tools.Xml.Serialization;

namespace Galviren.Classes.Config
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ConfigStyle
    {
        private static string configFileRawName = "POSManagerStyle.xml";

        public static string ConfigFileRawName { get { return configFileRawName; } set { configFileRawName = value; } }
        
        public static string ConfigFileFullName
        {
             // Recomputed on each read; in embedded mode with the default raw name, for example,
             // the file is ClientPOSManagerStyle.xml. The separator inside the interpolated part
             // is a literal backslash.
             get { return Path.Combine(Path.GetTempPath(), $"POSManager{Country.CodeForPaths}\\{(GlobalGalviren.Embedded ? "Client" : "Server")}{ConfigFileRawName}"); }
        }

        public static ConfigStyle Load(string filePath)
        {
            // Any exception, such as a missing file, is swallowed and replaced by a fresh
            // instance, so callers cannot tell a failed read from an absent file.
            try {
                object objDraft = Serialization.Deserialize(filePath, typeof(ConfigStyle));
                if (objDraft == null)
                    return new ConfigStyle();
                return (ConfigStyle)objDraft;
            } catch (Exception) {
                return new ConfigStyle();
            }
        }

        public static ConfigStyle Load()
        {
            return Load(ConfigFileFullName);
        }

        public void Save(string filePath)
        {
            FileInfo fi = new FileInfo(filePath);
            // Creates the folder first so the first save works before the folder exists.
            if (!fi.Directory.Exists) {
                fi.Directory.Create();
            }
            var x = Serialization.Serialize(this, typeof(ConfigStyle));
            x.Save(filePath);
        }

        public void Save()
        {
            Save(ConfigFileFullName);
        }

        /// <summary>
        /// Each window value is nullable: null means nothing has been recorded for that window yet.
        /// </summary>
        private System.Nullable<System.Drawing.Size> frontSize ;

        public System.Nullable<System.Drawing.Size> FrontSize {
            get {
                return frontSize;
            }
            set {
                frontSize = value;
            }
        }

        private System.Nullable<System.Drawing.Point> frontLocation;

        public System.Nullable<System.Drawing.Point> FrontLocation {
            get {
                return frontLocation;
            }
            set {
                frontLocation = value;
            }
        }


        private System.Nullable<System.Drawing.Size> configFormSize ;

        public System.Nullable<System.Drawing.Size> ConfigFromSize {
            get {
                return configFormSize;
            }
            set {
                configFormSize = value;
            }
        }

        private System.Nullable<System.Drawing.Point> configFormLocation;

        public System.Nullable<System.Drawing.Point> ConfigFromLocation {
            get {
                return configFormLocation;
            }
            set {
                configFormLocation = value;
            }
        }


        private System.Nullable<System.Drawing.Size> logsSize;

        public System.Nullable<System.Drawing.Size> LogsSize {
            get {
                return logsSize;
            }
            set {
                logsSize = value;
            }
        }

        private System.Nullable<System.Drawing.Point> logsLocation;

        public System.Nullable<System.Drawing.Point> LogsLocation {
            get {
                return logsLocation;
            }
            set {
                logsLocation = value;
            }
        }

        public string KelpDBGuid { get; set; }

    }
}
