/*
 * Application-scoped settings read through ApplicationSettingsBase, with one synchronized shared
 * instance in Default. The connection string can be replaced at run time through a write-only
 * property.
 */
namespace PragmaToGPAIS.Properties
{
    // programos nustatymai iš Pragma32ToGPAIS.exe.config
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that concurrent reads and writes of setting values
        /// are serialized.
        /// </summary>
        private static Settings defaultInstance = (Settings)System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue("")]
        public string P32ConnectionString
        {
            get { return (string)this["P32ConnectionString"]; }
        }

        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue("https://www.gpais.eu")]
        public string WSEndpoint
        {
            get { return (string)this["WSEndpoint"]; }
        }

        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue("https://check-tls.akamai.io/v1/tlsinfo.json")]
        public string TLSTestUrl
        {
            get { return (string)this["TLSTestUrl"]; }
        }

        // iš paleidimo parametrų gauta prisijungimo eilutė pakeičia P32ConnectionString
        public string ChangeConnectionString
        {
            // Sets the in-memory value, so P32ConnectionString returns it from then on; nothing
            // here saves it back to the config file.
            set { this["P32ConnectionString"] = value; }
        }
    }
}
