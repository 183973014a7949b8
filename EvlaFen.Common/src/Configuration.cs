/*
 * Holds the program's service URLs, document links and storage credentials in one lazily created
 * instance. The constructor fills each setting from the registry wrapper, falls back to
 * GetOriginalValue, and copies that fallback into the registry. LoadConfigurationFromAzure
 * replaces the URL and document settings with rows read from an Azure table. It then writes those
 * values, the storage name, the SAS token and an update date back to the registry. Activation and
 * Broadcasting read the URLs through Configuration.Current, so a reload changes what their next
 * requests use.
 */
using System;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace EvlaFen.Common
{
    public class Configuration
    {
        /// <summary>
        /// Created on the first read of Current and reused afterwards.
        /// </summary>
        private static Configuration _Current;

        /// <summary>
        /// The appSettings value ConfigTableEndpoint: when present, the table service is reached
        /// there (the emulator on this machine) instead of at the storage account named by the
        /// storage name. Read once, before anything loads System.Web, which on Mono replaces the
        /// application's settings with a web site's.
        /// </summary>
        private static readonly string TableEndpoint = System.Configuration.ConfigurationManager.AppSettings["ConfigTableEndpoint"];

        /// <summary>
        /// Gets the singleton instance
        /// </summary>
        public static Configuration Current
        {
            // The first access runs the constructor and its registry reads; later reads return
            // that same object.
            get
            {
                if ( _Current == null ) {
                    _Current = new Configuration();
                }
                return _Current;
            }
        }

        #region Configuration variables

        /// <summary>
        /// Each field stays null until the constructor or LoadConfigurationFromAzure finds a value,
        /// so readers must handle null. Activation.SendActivationData, for instance, returns false
        /// when AzureServiceUrl is empty.
        /// </summary>
        string _AzureServiceUrl;
        string _AzureServiceUrlActivation;
        string _AzureServiceUrlTest;
        string _AzureServiceUrlBroadcast;
        string _DocsRegistrationGuideIta;
        string _DocsRegistrationGuideEng;
        string _DocsUsersManualIta;
        string _DocsUsersManualEng;
        string _DocsReleaseNotesIta;
        string _DocsReleaseNotesEng;
        string _ConfigStorageName;
        string _ConfigSasToken;
        /// <summary>
        /// Local date of the last successful load from Azure, stored as text in year/month/day
        /// order.
        /// </summary>
        string _ConfigurationUpdate;

        public string ConfigStorageName { get { return _ConfigStorageName; } }
        public string ConfigSasToken { get { return _ConfigSasToken; } }
        public string AzureServiceUrl { get { return _AzureServiceUrl; } }
        public string AzureServiceUrlActivation { get { return _AzureServiceUrlActivation; } }
        public string AzureServiceUrlTest { get { return _AzureServiceUrlTest; } }
        public string AzureServiceUrlBroadcast { get { return _AzureServiceUrlBroadcast; } }
        public string DocsRegistrationGuideIta { get { return _DocsRegistrationGuideIta; } }
        public string DocsRegistrationGuideEng { get { return _DocsRegistrationGuideEng; } }
        public string DocsUsersManualIta { get { return _DocsUsersManualIta; } }
        public string DocsUsersManualEng { get { return _DocsUsersManualEng; } }
        public string DocsReleaseNotesIta { get { return _DocsReleaseNotesIta; } }
        public string DocsReleaseNotesEng { get { return _DocsReleaseNotesEng; } }
        public string ConfigurationUpdate { get { return _ConfigurationUpdate; } }

        /// <summary>
        /// Private, so only Current creates the instance. Every setting follows one rule: a value
        /// already in the registry wins. Otherwise a non-null GetOriginalValue result is taken and
        /// written to the registry, so the next start reads it directly. When neither exists, the
        /// field stays null.
        /// </summary>
        private Configuration()
        {
            _AzureServiceUrl = null;
            _AzureServiceUrlActivation = null;
            _AzureServiceUrlTest = null;
            _AzureServiceUrlBroadcast = null;
            _DocsRegistrationGuideIta = null;
            _DocsRegistrationGuideEng = null;
            _DocsUsersManualIta = null;
            _DocsUsersManualEng = null;
            _DocsReleaseNotesIta = null;
            _DocsReleaseNotesEng = null;
            _ConfigStorageName = null;
            _ConfigSasToken = null;
            _ConfigurationUpdate = null;

            // For example, with no ConfigurationUpdate in the registry but a value from
            // GetOriginalValue, that value is used now and copied in, so the first branch takes it
            // on later starts.
            if ( WindowsRegistry.Current.IsValueExists("ConfigurationUpdate") ) {
                _ConfigurationUpdate = WindowsRegistry.Current.GetValue<string>("ConfigurationUpdate");
            } else if ( WindowsRegistry.Current.GetOriginalValue("ConfigurationUpdate") != null ) {
                _ConfigurationUpdate = WindowsRegistry.Current.GetOriginalValue("ConfigurationUpdate");
                WindowsRegistry.Current.SetValue<string>("ConfigurationUpdate", ConfigurationUpdate);
            }

            // The registry names differ from the property names: RegistrationServiceURL backs
            // AzureServiceUrl, and the Activation, Test and Broadcast suffixes back the other
            // three service properties.
            if ( WindowsRegistry.Current.IsValueExists("RegistrationServiceURL") ) {
                _AzureServiceUrl = WindowsRegistry.Current.GetValue<string>("RegistrationServiceURL");
            } else if ( WindowsRegistry.Current.GetOriginalValue("RegistrationServiceURL") != null ) {
                _AzureServiceUrl = WindowsRegistry.Current.GetOriginalValue("RegistrationServiceURL");
                WindowsRegistry.Current.SetValue<string>("RegistrationServiceURL", AzureServiceUrl);
            }

            if ( WindowsRegistry.Current.IsValueExists("RegistrationServiceURLActivation") ) {
                _AzureServiceUrlActivation = WindowsRegistry.Current.GetValue<string>("RegistrationServiceURLActivation");
            } else if ( WindowsRegistry.Current.GetOriginalValue("RegistrationServiceURLActivation") != null ) {
                _AzureServiceUrlActivation = WindowsRegistry.Current.GetOriginalValue("RegistrationServiceURLActivation");
                WindowsRegistry.Current.SetValue<string>("RegistrationServiceURLActivation", AzureServiceUrlActivation);
            }

            if ( WindowsRegistry.Current.IsValueExists("RegistrationServiceURLTest") ) {
                _AzureServiceUrlTest = WindowsRegistry.Current.GetValue<string>("RegistrationServiceURLTest");
            } else if ( WindowsRegistry.Current.GetOriginalValue("RegistrationServiceURLTest") != null ) {
                _AzureServiceUrlTest = WindowsRegistry.Current.GetOriginalValue("RegistrationServiceURLTest");
                WindowsRegistry.Current.SetValue<string>("RegistrationServiceURLTest", AzureServiceUrlTest);
            }

            if ( WindowsRegistry.Current.IsValueExists("RegistrationServiceURLBroadcast") ) {
                _AzureServiceUrlBroadcast = WindowsRegistry.Current.GetValue<string>("RegistrationServiceURLBroadcast");
            } else if ( WindowsRegistry.Current.GetOriginalValue("RegistrationServiceURLBroadcast") != null ) {
                _AzureServiceUrlBroadcast = WindowsRegistry.Current.GetOriginalValue("RegistrationServiceURLBroadcast");
                WindowsRegistry.Current.SetValue<string>("RegistrationServiceURLBroadcast", AzureServiceUrlBroadcast);
            }

            // Storage name and SAS token of the last successful load, as written by
            // LoadConfigurationFromAzure.
            if ( WindowsRegistry.Current.IsValueExists("ConfigSasToken") ) {
                _ConfigSasToken = WindowsRegistry.Current.GetValue<string>("ConfigSasToken");
            } else if ( WindowsRegistry.Current.GetOriginalValue("ConfigSasToken") != null ) {
                _ConfigSasToken = WindowsRegistry.Current.GetOriginalValue("ConfigSasToken");
                WindowsRegistry.Current.SetValue<string>("ConfigSasToken", ConfigSasToken);
            }

            if ( WindowsRegistry.Current.IsValueExists("ConfigStorageName") ) {
                _ConfigStorageName = WindowsRegistry.Current.GetValue<string>("ConfigStorageName");
            } else if ( WindowsRegistry.Current.GetOriginalValue("ConfigStorageName") != null ) {
                _ConfigStorageName = WindowsRegistry.Current.GetOriginalValue("ConfigStorageName");
                WindowsRegistry.Current.SetValue<string>("ConfigStorageName", ConfigStorageName);
            }

            // Document links come in pairs, one with the Ita suffix and one with the Eng suffix,
            // each read under its own registry name.
            if ( WindowsRegistry.Current.IsValueExists("DocsRegistrationGuideIta") ) {
                _DocsRegistrationGuideIta = WindowsRegistry.Current.GetValue<string>("DocsRegistrationGuideIta");
            } else if ( WindowsRegistry.Current.GetOriginalValue("DocsRegistrationGuideIta") != null ) {
                _DocsRegistrationGuideIta = WindowsRegistry.Current.GetOriginalValue("DocsRegistrationGuideIta");
                WindowsRegistry.Current.SetValue<string>("DocsRegistrationGuideIta", DocsRegistrationGuideIta);
            }

            if ( WindowsRegistry.Current.IsValueExists("DocsRegistrationGuideEng") ) {
                _DocsRegistrationGuideEng = WindowsRegistry.Current.GetValue<string>("DocsRegistrationGuideEng");
            } else if ( WindowsRegistry.Current.GetOriginalValue("DocsRegistrationGuideEng") != null ) {
                _DocsRegistrationGuideEng = WindowsRegistry.Current.GetOriginalValue("DocsRegistrationGuideEng");
                WindowsRegistry.Current.SetValue<string>("DocsRegistrationGuideEng", DocsRegistrationGuideEng);
            }

            if ( WindowsRegistry.Current.IsValueExists("DocsUsersManualIta") ) {
                _DocsUsersManualIta = WindowsRegistry.Current.GetValue<string>("DocsUsersManualIta");
            } else if ( WindowsRegistry.Current.GetOriginalValue("DocsUsersManualIta") != null ) {
                _DocsUsersManualIta = WindowsRegistry.Current.GetOriginalValue("DocsUsersManualIta");
                WindowsRegistry.Current.SetValue<string>("DocsUsersManualIta", DocsUsersManualIta);
            }

            if ( WindowsRegistry.Current.IsValueExists("DocsUsersManualEng") ) {
                _DocsUsersManualEng = WindowsRegistry.Current.GetValue<string>("DocsUsersManualEng");
            } else if ( WindowsRegistry.Current.GetOriginalValue("DocsUsersManualEng") != null ) {
                _DocsUsersManualEng = WindowsRegistry.Current.GetOriginalValue("DocsUsersManualEng");
                WindowsRegistry.Current.SetValue<string>("DocsUsersManualEng", DocsUsersManualEng);
            }

            if ( WindowsRegistry.Current.IsValueExists("DocsReleaseNotesIta") ) {
                _DocsReleaseNotesIta = WindowsRegistry.Current.GetValue<string>("DocsReleaseNotesIta");
            } else if ( WindowsRegistry.Current.GetOriginalValue("DocsReleaseNotesIta") != null ) {
                _DocsReleaseNotesIta = WindowsRegistry.Current.GetOriginalValue("DocsReleaseNotesIta");
                WindowsRegistry.Current.SetValue<string>("DocsReleaseNotesIta", DocsReleaseNotesIta);
            }

            if ( WindowsRegistry.Current.IsValueExists("DocsReleaseNotesEng") ) {
                _DocsReleaseNotesEng = WindowsRegistry.Current.GetValue<string>("DocsReleaseNotesEng");
            } else if ( WindowsRegistry.Current.GetOriginalValue("DocsReleaseNotesEng") != null ) {
                _DocsReleaseNotesEng = WindowsRegistry.Current.GetOriginalValue("DocsReleaseNotesEng");
                WindowsRegistry.Current.SetValue<string>("DocsReleaseNotesEng", DocsReleaseNotesEng);
            }
        }

        #endregion

        /// <summary>
        /// Both arguments must be non-blank, or a localized UserMessageException is thrown before
        /// any network call. The reads fill locals first, and fields and registry change only after
        /// all reads succeed, so any failure leaves the current configuration as it was.
        /// </summary>
        public void LoadConfigurationFromAzure(string storageName, string sasToken)
        {
            if ( string.IsNullOrWhiteSpace(storageName) ) {
                throw new UserMessageException(Texts.Get("Configuration.InvalidStorageName"));
            }
            if ( string.IsNullOrWhiteSpace(sasToken) ) {
                throw new UserMessageException(Texts.Get("Configuration.InvalidSasToken"));
            }

            // Locals rather than fields, so a failure partway through the reads cannot leave old
            // and new settings mixed.
            string azureServiceUrl, azureServiceUrlActivation, azureServiceUrlTest, azureServiceUrlBroadcast;
            string docsRegistrationGuideIta, docsRegistrationGuideEng;
            string docsUsersManualIta, docsUsersManualEng;
            string docsReleaseNotesIta, docsReleaseNotesEng;
            // The table calls are waited on synchronously. Without the caller's synchronization
            // context their continuations run on the thread pool, so a wait on the UI thread
            // cannot deadlock.
            var synchronizationContext = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            try {
                // The SAS token is the only credential; no account key is involved.
                var storageCredentials = new StorageCredentials(sasToken);
                // Without TableEndpoint, the account is addressed by name over HTTPS (the final
                // true). With it, only the table endpoint is set, and the blob, queue and file
                // endpoints are null.
                var storageAccount = string.IsNullOrWhiteSpace(TableEndpoint)
                    ? new CloudStorageAccount(storageCredentials, storageName, null, true)
                    : new CloudStorageAccount(storageCredentials, null, null, new StorageUri(new Uri(TableEndpoint)), null);
                var tableClient = storageAccount.CreateCloudTableClient();
                // All rows live in the table named Configuration under partition key Config, and
                // each is found by its row key.
                var tableConfig = tableClient.GetTableReference("Configuration");

                TableOperation operation;

                // Each read is awaited before the next starts, so the reads run one after another.
                // A missing row comes back with a null Result, and the null-conditional chain then
                // yields null instead of throwing.
                operation = TableOperation.Retrieve<ConfigItem>("Config", "AzureUrlService");
                var serviceUrlTask = tableConfig.ExecuteAsync(operation);
                serviceUrlTask.Wait();
                azureServiceUrl = (serviceUrlTask?.Result?.Result as ConfigItem)?.Value;

                // Row AzureUrlRegister supplies the activation path template that Activation fills
                // with seven values.
                operation = TableOperation.Retrieve<ConfigItem>("Config", "AzureUrlRegister");
                var activationUrlTask = tableConfig.ExecuteAsync(operation);
                activationUrlTask.Wait();
                azureServiceUrlActivation = (activationUrlTask?.Result?.Result as ConfigItem)?.Value;

                operation = TableOperation.Retrieve<ConfigItem>("Config", "AzureUrlTest");
                var testUrlTask = tableConfig.ExecuteAsync(operation);
                testUrlTask.Wait();
                azureServiceUrlTest = (testUrlTask?.Result?.Result as ConfigItem)?.Value;

                operation = TableOperation.Retrieve<ConfigItem>("Config", "AzureUrlBroadcast");
                var broadcastUrlTask = tableConfig.ExecuteAsync(operation);
                broadcastUrlTask.Wait();
                azureServiceUrlBroadcast = (broadcastUrlTask?.Result?.Result as ConfigItem)?.Value;

                operation = TableOperation.Retrieve<ConfigItem>("Config", "ConfigUrlSettings");
                var settingsUrlTask = tableConfig.ExecuteAsync(operation);
                settingsUrlTask.Wait();

                operation = TableOperation.Retrieve<ConfigItem>("Config", "DocsUrlRegistrationGuideITA");
                var registrationGuideItaTask = tableConfig.ExecuteAsync(operation);
                registrationGuideItaTask.Wait();
                docsRegistrationGuideIta = (registrationGuideItaTask?.Result?.Result as ConfigItem)?.Value;

                operation = TableOperation.Retrieve<ConfigItem>("Config", "DocsUrlRegistrationGuideENG");
                var registrationGuideEngTask = tableConfig.ExecuteAsync(operation);
                registrationGuideEngTask.Wait();
                docsRegistrationGuideEng = (registrationGuideEngTask?.Result?.Result as ConfigItem)?.Value;

                operation = TableOperation.Retrieve<ConfigItem>("Config", "DocsUrlReleaseNotesITA");
                var releaseNotesItaTask = tableConfig.ExecuteAsync(operation);
                releaseNotesItaTask.Wait();
                docsReleaseNotesIta = (releaseNotesItaTask?.Result?.Result as ConfigItem)?.Value;

                operation = TableOperation.Retrieve<ConfigItem>("Config", "DocsUrlReleaseNotesENG");
                var releaseNotesEngTask = tableConfig.ExecuteAsync(operation);
                releaseNotesEngTask.Wait();
                docsReleaseNotesEng = (releaseNotesEngTask?.Result?.Result as ConfigItem)?.Value;

                operation = TableOperation.Retrieve<ConfigItem>("Config", "DocsUrlUserManualITA");
                var usersManualItaTask = tableConfig.ExecuteAsync(operation);
                usersManualItaTask.Wait();
                docsUsersManualIta = (usersManualItaTask?.Result?.Result as ConfigItem)?.Value;

                operation = TableOperation.Retrieve<ConfigItem>("Config", "DocsUrlUserManualENG");
                var usersManualEngTask = tableConfig.ExecuteAsync(operation);
                usersManualEngTask.Wait();
                docsUsersManualEng = (usersManualEngTask?.Result?.Result as ConfigItem)?.Value;
            } catch ( Exception ex ) {
                Logging.LogError(new LogException(ex).GetLogMessage());
                throw new UserMessageException("Errore nella lettura delle configurazioni dell'applicazione.");
            } finally {
                // Restores the caller's context on every path, the rethrow included.
                System.Threading.SynchronizationContext.SetSynchronizationContext(synchronizationContext);
            }

            // Reached only when every read has completed. A row missing from the table replaces
            // the old setting with null.
            _DocsRegistrationGuideEng = docsRegistrationGuideEng;
            _DocsRegistrationGuideIta = docsRegistrationGuideIta;
            _DocsReleaseNotesEng      = docsReleaseNotesEng;
            _DocsReleaseNotesIta      = docsReleaseNotesIta;
            _DocsUsersManualEng       = docsUsersManualEng;
            _DocsUsersManualIta       = docsUsersManualIta;
            _AzureServiceUrl          = azureServiceUrl;
            _AzureServiceUrlActivation = azureServiceUrlActivation;
            _AzureServiceUrlTest      = azureServiceUrlTest;
            _AzureServiceUrlBroadcast = azureServiceUrlBroadcast;

            // Mirrors the new values into the registry, so the constructor finds them on the next
            // start.
            WindowsRegistry.Current.SetValue<string>("DocsRegistrationGuideEng", DocsRegistrationGuideEng);
            WindowsRegistry.Current.SetValue<string>("DocsRegistrationGuideIta", DocsRegistrationGuideIta);
            WindowsRegistry.Current.SetValue<string>("DocsReleaseNotesEng", DocsReleaseNotesEng);
            WindowsRegistry.Current.SetValue<string>("DocsReleaseNotesIta", DocsReleaseNotesIta);
            WindowsRegistry.Current.SetValue<string>("DocsUsersManualEng", DocsUsersManualEng);
            WindowsRegistry.Current.SetValue<string>("DocsUsersManualIta", DocsUsersManualIta);
            WindowsRegistry.Current.SetValue<string>("RegistrationServiceURL", AzureServiceUrl);
            WindowsRegistry.Current.SetValue<string>("RegistrationServiceURLActivation", AzureServiceUrlActivation);
            WindowsRegistry.Current.SetValue<string>("RegistrationServiceURLTest", AzureServiceUrlTest);
            WindowsRegistry.Current.SetValue<string>("RegistrationServiceURLBroadcast", AzureServiceUrlBroadcast);

            // Name and token are stored only after a successful load, so they match the
            // configuration they produced.
            _ConfigStorageName = storageName;
            WindowsRegistry.Current.SetValue<string>("ConfigStorageName", storageName);
            _ConfigSasToken = sasToken;
            WindowsRegistry.Current.SetValue<string>("ConfigSasToken", sasToken);

            // In this custom format, "/" is the current culture's date separator, so the stored
            // text uses that separator between the four-digit year, month and day.
            _ConfigurationUpdate = DateTime.Now.ToString("yyyy/MM/dd");
            WindowsRegistry.Current.SetValue<string>("ConfigurationUpdate", ConfigurationUpdate);
        }

        /// <summary>
        /// Entity for one table row. Retrieve&lt;ConfigItem&gt; fills Value from the row's Value
        /// property, and PartitionKey and RowKey come from TableEntity.
        /// </summary>
        class ConfigItem : TableEntity
        {
            public string Value { get; set; }
        }
    }
}
