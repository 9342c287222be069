using System;
using Galviren.Properties;
using Galviren.Storage;

namespace Galviren
{
    public class StoragePersistVariables
    {
        /// <summary>
        /// Volatile so the unlocked first null check sees a fully built provider published by
        /// another thread.
        /// </summary>
        private static volatile IStoragePersistVariablesProvider _variableProvider = null;
        private static readonly object initLock = new object();
        private static Func<IStoragePersistVariablesProvider> _variableProviderFactory = null;
        internal static IStoragePersistVariablesProvider StorageProvider
        {
            get
            {
                if (_variableProvider == null)
                {
                    // Double-checked locking: only the first caller builds the provider, later
                    // calls skip the lock.
                    lock (initLock)
                    {
                        if (_variableProvider == null)
                        {
                            try
                            {
                                // A throwing or null-returning factory is ignored; the finally
                                // block then falls back to the JSON file in the app data folder.
                                if (_variableProviderFactory != null)
                                {
                                    _variableProvider = _variableProviderFactory();
                                }
                            }
                            catch
                            {
                                // Ignore exceptions, we will fall back on default provider
                            }
                            finally
                            {
                                // If the provider is still not initialized then we provide it with default behavior
                                if (_variableProvider == null)
                                {
                                    _variableProvider = new FileStoragePersistVariablesProvider(System.IO.Path.Combine(GlobalGalviren.AppDataPath.FullName, "POSManager.variables.json"));
                                }
                            }
                        }
                    }
                }
                return _variableProvider;
            }
        }

        /// <summary>
        /// Gets called BEFORE any other Galviren logic!!! Unless you want to do something really specific before its "time" has come, DO NOT call the other methods of this class!
        /// Invokes your variables' provider factory method when a provider is needed.
        /// This factory should initialize your provider for Galviren and return it.
        /// </summary>
        /// <param name="providerType">Simply ["() => new MyOptimalNoSQLProvider()"] or something along those lines.</param>
        public static void RegisterStoragePersistVariablesProvider(Func<IStoragePersistVariablesProvider> providerType)
        {
            lock (initLock)
            {
                // Resetting the provider makes the next access rebuild it from this factory; a
                // provider already handed out keeps being used by whoever holds it.
                _variableProviderFactory = providerType;

                _variableProvider = null;
            }
        }

        public string GetVariable(string keyGlobalUnique, string valueIfNoExist = null)
        {
            return StorageProvider.GetVariable(keyGlobalUnique, valueIfNoExist);
        }

        public void SetVariable(string keyGlobalUnique, string value)
        {
            StorageProvider.SetVariable(keyGlobalUnique, value);
        }

        public void SaveVariables() 
        {
            StorageProvider.SaveVariables();
        }
    }
}
