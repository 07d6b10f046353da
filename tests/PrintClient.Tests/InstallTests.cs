/*
 * Runs the installer end to end against a copied exe, the real config folder under
 * CommonApplicationData and the LocalMachine registry, then reads the results back through
 * PrintConfig. Dispose removes the printer key, the config folder and the temporary install folder
 * after each test, so every test starts with nothing stored.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using WindowEnvironment;
using Xunit;

namespace PrintClient.Tests
{
    public class InstallTests : IDisposable
    {
        private const string PrinterKey = @"SYSTEM\CurrentControlSet\Control\Print\Printers\PrintClientTestQueue";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own fresh GUID folder.
        /// </summary>
        private string installFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// Reads the stored values through a PrintConfig given only the ConfigFolder setting,
        /// without appSettings.
        /// </summary>
        private PrintConfig installed = new PrintConfig(new NameValueCollection { { "ConfigFolder", "TelbeLioPrintQueue" } });

        /// <summary>
        /// Does installutil's part: a fresh context whose parameters keep their case.
        /// </summary>
        private PrintClientInstall Installer(string postFileTimeout, string maxFileSize)
        {
            Directory.CreateDirectory(installFolder);
            string exe = Path.Combine(installFolder, "PrintClient.exe");
            // The installer's config edit lands in the file beside this copy, leaving the built
            // assembly's own config untouched; File.Copy throws if the copy already exists.
            File.Copy(typeof(PrintClientInstall).Assembly.Location, exe);
            var installer = new PrintClientInstall { Context = new InstallContext() };
            installer.Context.Parameters["assemblypath"] = exe;
            installer.Context.Parameters["PrintQueueName"] = "PrintClientTestQueue";
            installer.Context.Parameters["siteLocation"] = "127.0.0.1:8080,127.0.0.1";
            installer.Context.Parameters["PostFileTimeout"] = postFileTimeout;
            installer.Context.Parameters["MaxFileSize"] = maxFileSize;
            return installer;
        }

        public void Dispose()
        {
            // The false argument makes a missing key no error, as after a successful Uninstall.
            Registry.LocalMachine.DeleteSubKeyTree(PrinterKey, false);
            if (Directory.Exists(installed.GetOctopusConfigFolder()))
                Directory.Delete(installed.GetOctopusConfigFolder(), true);
            if (Directory.Exists(installFolder))
                Directory.Delete(installFolder, true);
        }

        [Fact]
        public void InstallStoresSettingsAndPrinterKeyAndUninstallRemovesThem()
        {
            PrintClientInstall installer = Installer("30", "2048");
            installer.Context.Parameters["serverSelectable"] = "false";
            installer.Context.Parameters["GlobalConfigurationURL"] = "http://127.0.0.1:8080/GlobalConfiguration";

            installer.Install(new Hashtable());

            // The comma-separated siteLocation parameter comes back as two trimmed names.
            Assert.Equal(new[] { "127.0.0.1:8080", "127.0.0.1" }, installed.GetHostNames().Select(site => site.Name));
            Assert.Equal("PrintClientTestQueue", installed.GetPrinterName());
            Assert.Equal(30, installed.GetPostFileTimeout());
            Assert.Equal(2048, installed.GetMaxFileSize());
            Assert.False(installed.isServerSelectable());
            Configuration exeConfig = ConfigurationManager.OpenExeConfiguration(installer.Context.Parameters["assemblypath"]);
            Assert.Equal("http://127.0.0.1:8080/GlobalConfiguration", exeConfig.AppSettings.Settings["GlobalConfigurationURL"].Value);
            Assert.NotNull(Registry.LocalMachine.OpenSubKey(PrinterKey));

            installer.Uninstall(new Hashtable());

            // Uninstall must delete both the printer key and the whole config folder.
            Assert.Null(Registry.LocalMachine.OpenSubKey(PrinterKey));
            Assert.False(Directory.Exists(installed.GetOctopusConfigFolder()));
        }

        [Fact]
        public void InstallDefaultsEmptyNumbersAndFailsOnNonNumericTimeout()
        {
            // An empty timeout and size, with no serverSelectable, read back as the getters'
            // defaults: 100, 1L << 30 and true.
            Installer("", "").Install(new Hashtable());

            Assert.Equal(100, installed.GetPostFileTimeout());
            Assert.Equal(1L << 30, installed.GetMaxFileSize());
            Assert.True(installed.isServerSelectable());

            // Installer copies the exe again, so the folder from the first install must go first.
            Directory.Delete(installFolder, true);
            Assert.Throws<FormatException>(() => Installer("soon", "").Install(new Hashtable()));
        }

        [Fact]
        public void PrintConfigReadsBackStoredValuesAndDefaults()
        {
            // Nothing is stored yet, so each getter returns its default and the site list is
            // empty.
            Assert.Empty(installed.GetHostNames());
            Assert.Equal("en-US", installed.GetLanguage());
            Assert.Equal("", installed.GetCustomMessage());

            installed.UpdateSiteLocations("siteA,siteB");
            installed.UpdateLanguage("zh-HK");
            installed.WriteCustomMessage("Collect jobs at the front desk");

            Assert.Equal(new[] { "siteA", "siteB" }, installed.GetHostNames().Select(site => site.Name));
            Assert.Equal("zh-HK", installed.GetLanguage());
            Assert.Equal("Collect jobs at the front desk", installed.GetCustomMessage());
        }
    }
}
