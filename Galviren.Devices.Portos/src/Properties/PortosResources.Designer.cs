namespace Galviren.Devices.Portos.Properties
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class PortosResources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PortosResources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Galviren.Devices.Portos.Properties.PortosResources", typeof(PortosResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        public static string Por_CertPassword
        {
            get
            {
                return ResourceManager.GetString("Por_CertPassword", resourceCulture);
            }
        }

        public static string Por_CertPasswordDesc
        {
            get
            {
                return ResourceManager.GetString("Por_CertPasswordDesc", resourceCulture);
            }
        }

        public static string Por_ConfigFile
        {
            get
            {
                return ResourceManager.GetString("Por_ConfigFile", resourceCulture);
            }
        }

        public static string Por_ConfigFileDesc
        {
            get
            {
                return ResourceManager.GetString("Por_ConfigFileDesc", resourceCulture);
            }
        }
        public static string Por_ConfigFromFile
        {
            get
            {
                return ResourceManager.GetString("Por_ConfigFromFile", resourceCulture);
            }
        }

        public static string Por_ConfigFromFileDesc
        {
            get
            {
                return ResourceManager.GetString("Por_ConfigFromFileDesc", resourceCulture);
            }
        }

        public static string Por_ORPRegCode
        {
            get
            {
                return ResourceManager.GetString("Por_ORPRegCode", resourceCulture);
            }
        }

        public static string Por_ORPRegCodeDesc
        {
            get
            {
                return ResourceManager.GetString("Por_ORPRegCodeDesc", resourceCulture);
            }
        }

        public static string PortChangeArrival
        {
            get
            {
                return ResourceManager.GetString("PortChangeArrival", resourceCulture);
            }
        }

        public static string PortChangeNone
        {
            get
            {
                return ResourceManager.GetString("PortChangeNone", resourceCulture);
            }
        }

        public static string PortChangeRemove
        {
            get
            {
                return ResourceManager.GetString("PortChangeRemove", resourceCulture);
            }
        }

        public static string Portos_CheckingMigration
        {
            get
            {
                return ResourceManager.GetString("Portos_CheckingMigration", resourceCulture);
            }
        }

        public static string Portos_ConfigFileLoaded
        {
            get
            {
                return ResourceManager.GetString("Portos_ConfigFileLoaded", resourceCulture);
            }
        }

        public static string Portos_ConfigFileNotFound
        {
            get
            {
                return ResourceManager.GetString("Portos_ConfigFileNotFound", resourceCulture);
            }
        }

        public static string Portos_EKasaCategory
        {
            get
            {
                return ResourceManager.GetString("Portos_EKasaCategory", resourceCulture);
            }
        }

        public static string Portos_MigrationEndErrors
        {
            get
            {
                return ResourceManager.GetString("Portos_MigrationEndErrors", resourceCulture);
            }
        }

        public static string Portos_MigrationEndSucces
        {
            get
            {
                return ResourceManager.GetString("Portos_MigrationEndSucces", resourceCulture);
            }
        }

        public static string Portos_MigrationStarted
        {
            get
            {
                return ResourceManager.GetString("Portos_MigrationStarted", resourceCulture);
            }
        }
    }
}
