/*
 * Keeps the client's settings. Each stored value is a file named after it, and the file's whole
 * text is the value. A default is used when the file is absent. The folder name and endpoint
 * formats come from the NameValueCollection given at construction. The getters parse the text on
 * every call, so a malformed file throws from the getter rather than at install.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using Microsoft.Win32;

namespace WindowEnvironment
{
    /// <summary>
    /// The client's settings: the endpoint formats come from the application's appSettings, and
    /// the values the installer and the window store are plain text files, one per value, in the
    /// config folder under CommonApplicationData.
    /// </summary>
    public class PrintConfig
    {
        private ILog logger = LogManager.GetLogger(typeof(PrintConfig));
        private NameValueCollection settings;

        public PrintConfig() : this(ConfigurationManager.AppSettings)
        {
        }

        public PrintConfig(NameValueCollection settings)
        {
            this.settings = settings;
        }

        public string GetOctopusConfigFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), settings["ConfigFolder"]);
        }

        private string ValuePath(string name)
        {
            return Path.Combine(GetOctopusConfigFolder(), name);
        }

        private string ReadValue(string name, string defaultValue)
        {
            string path = ValuePath(name);
            // The text comes back as stored, with no trimming; only a missing file, not an empty
            // one, selects the default.
            return File.Exists(path) ? File.ReadAllText(path) : defaultValue;
        }

        private void WriteValue(string name, string value)
        {
            // Creating the folder first lets the first write on a fresh machine succeed; it does
            // nothing when the folder already exists.
            Directory.CreateDirectory(GetOctopusConfigFolder());
            File.WriteAllText(ValuePath(name), value);
        }

        public List<SiteLocation> GetHostNames()
        {
            return ReadValue("SiteLocations", "")
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(name => new SiteLocation { Name = name.Trim() })
                .ToList();
        }

        public void UpdateSiteLocations(string servers)
        {
            WriteValue("SiteLocations", servers);
        }

        public bool isServerSelectable()
        {
            // A missing file means selectable; any text other than true or false, in any letter
            // case, throws FormatException.
            return bool.Parse(ReadValue("ServerSelectable", "true"));
        }

        public string GetLanguage()
        {
            return ReadValue("Language", "en-US");
        }

        public void UpdateLanguage(string language)
        {
            WriteValue("Language", language);
        }

        public string GetCustomMessage()
        {
            return ReadValue("CustomMessage", "");
        }

        public void WriteCustomMessage(string message)
        {
            WriteValue("CustomMessage", message);
        }

        public long GetMaxFileSize()
        {
            // The default is 1L << 30, that is 1073741824.
            return long.Parse(ReadValue("MaxFileSize", (1L << 30).ToString()));
        }

        public int GetPostFileTimeout()
        {
            return int.Parse(ReadValue("PostFileTimeout", "100"));
        }

        /// <summary>
        /// Throws when no printer was installed, so Uninstall never deletes a key it did not make.
        /// </summary>
        public string GetPrinterName()
        {
            return File.ReadAllText(ValuePath("PrinterName"));
        }

        public string PrintClientServiceEndPoint(string siteLocation)
        {
            // The appSettings value is a format string whose {0} receives the site location, such
            // as a host and port.
            return string.Format(settings["PrintClientServiceEndPoint"], siteLocation);
        }

        public string FileUploadLocation(string siteLocation)
        {
            return string.Format(settings["FileUploadLocation"], siteLocation);
        }

        public string LogConfigLocation()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "log4net.config");
        }

        /// <summary>
        /// Stores the installer's values, and writes GlobalConfigurationURL into the installed
        /// exe's own config file, where the window reads it.
        /// </summary>
        public void InstallProcedure(string assemblyPath, string siteLocation, string printQueueName, int postFileTimeout, long maxFileSize, string serverSelectable, string globalConfigurationURL)
        {
            // Writing the site list first also creates the config folder for the writes that
            // follow.
            UpdateSiteLocations(siteLocation);
            WriteValue("PrinterName", printQueueName);
            WriteValue("PostFileTimeout", postFileTimeout.ToString());
            WriteValue("MaxFileSize", maxFileSize.ToString());
            WriteValue("ServerSelectable", serverSelectable);

            Configuration exeConfig = ConfigurationManager.OpenExeConfiguration(assemblyPath);
            // Removing first makes the Add a replacement. Add on a key already present joins the
            // new value to the old one with a comma. Remove on an absent key does nothing.
            exeConfig.AppSettings.Settings.Remove("GlobalConfigurationURL");
            exeConfig.AppSettings.Settings.Add("GlobalConfigurationURL", globalConfigurationURL);
            exeConfig.Save(ConfigurationSaveMode.Modified);
            logger.Info("Installed configuration in " + GetOctopusConfigFolder());
        }

        /// <summary>
        /// Creates the printer's key, which Uninstall deletes again.
        /// </summary>
        public void SetupRegistry(string printQueueName)
        {
            // CreateSubKey opens the key if it exists, so installing twice keeps one key; writing
            // under LocalMachine needs administrative rights.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Print\Printers\" + printQueueName))
            {
                key.SetValue("Name", printQueueName);
            }
        }
    }
}
