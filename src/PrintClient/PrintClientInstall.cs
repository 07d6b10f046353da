/*
 * Runs as an installer component, marked by RunInstaller. Install reads optional values from the
 * install context, fills in defaults, and hands them to PrintConfig to write the configuration and
 * registry entries. It then runs an optional post-install program if that file exists. Uninstall
 * deletes the printer's registry key and the configuration folder, then runs two batch files from
 * the assembly's directory, ignoring any failures.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using WindowEnvironment;


namespace PrintClient
{
    [RunInstaller(true)]
    public class PrintClientInstall : Installer
    {
        private System.ComponentModel.IContainer components = null;

        public PrintClientInstall()   {
            InitializeComponent();

        }
        /// <summary>
        /// Builds a PrintConfig with a fixed ConfigFolder setting, so that Install and Uninstall
        /// resolve the same folder.
        /// </summary>
        private PrintConfig GetConfig()
        {
            var configDict = new System.Collections.Specialized.NameValueCollection();
            configDict["ConfigFolder"] = "TelbeLioPrintQueue";
            return new PrintConfig(configDict);
        }

        public override void Install(System.Collections.IDictionary stateSaver)
        {
            base.Install(stateSaver);
            var config = GetConfig();
            var printQueueName= Context.Parameters["PrintQueueName"];
            // These defaults apply when the matching parameter is missing or empty; 1L << 30 is
            // 1,073,741,824 bytes.
            var PostFileTimeout = 100;
            var MaxFileSize = 1L << 30;




            var postFileTimeoutStr = Context.Parameters["PostFileTimeout"];
            if (!string.IsNullOrEmpty(postFileTimeoutStr))
            {
                // Convert.ToInt32 throws on non-numeric text, and the exception ends the install.
                PostFileTimeout = Convert.ToInt32(postFileTimeoutStr);
            }

            var maxFileSizeStr = Context.Parameters["MaxFileSize"];
            if (!string.IsNullOrEmpty(maxFileSizeStr))
            {
                MaxFileSize = Convert.ToInt64(maxFileSizeStr);
            }

            // Set printer selectable parameter.
                var selectableStr = Context.Parameters["serverSelectable"];
                // A missing or empty serverSelectable becomes the string "true"; any other value
                // is passed through unchecked.
                if (string.IsNullOrEmpty(selectableStr))
                {
                    selectableStr = "true";
                }
            // Include global configuration url.
            EventLog.WriteEntry("Application", "$url = " + Context.Parameters["GlobalConfigurationURL"]);

                // InstallProcedure runs before SetupRegistry, and both receive the same
                // printQueueName, which is null if that parameter was not given.
                config.InstallProcedure(Context.Parameters["assemblypath"]
                                        , Context.Parameters["siteLocation"],
                                        printQueueName
                                        , PostFileTimeout
                                        ,MaxFileSize
                                        , selectableStr
                                        , Context.Parameters["GlobalConfigurationURL"]
                    );
 
                config.SetupRegistry(printQueueName);

           var f= Context.Parameters["postInstallation"];
            // The program is looked up in the directory part of SrcDir; for example, SrcDir
            // C:\setup\pkg.msi with postInstallation run.exe gives C:\setup\run.exe.
            var filepath = string.IsNullOrEmpty(f) ? null : Path.Combine(Path.GetDirectoryName(Context.Parameters["SrcDir"]), f);
            if (!string.IsNullOrEmpty(f) 
                && File.Exists(filepath))
            {
                ProcessStartInfo sInfo = new ProcessStartInfo(filepath);
                sInfo.WindowStyle = ProcessWindowStyle.Hidden;

                // Install waits for the program to exit and ignores its exit code.
                Process proc = Process.Start(sInfo);
                proc.WaitForExit();
                proc.Dispose();
            }
             

        }

        protected override void OnAfterInstall(System.Collections.IDictionary savedState)
        {
            base.OnAfterInstall(savedState);
        }
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            base.Uninstall(savedState);
            var config = GetConfig();

            // The printer key and the folder are removed only when the configuration folder
            // exists; any exception in this block is swallowed so that uninstall goes on.
            if (System.IO.Directory.Exists(config.GetOctopusConfigFolder()))
            {
                try
                {
                    var printerName = config.GetPrinterName();
                    // DeleteSubKeyTree removes the printer's key along with all of its subkeys.
                    Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Control\Print\Printers\" + printerName);

                    System.IO.Directory.Delete(config.GetOctopusConfigFolder(), true);
                }
                catch (Exception)
                {

                }
            }

            // uninstaller.bat and then cleanup.bat run from the assembly's directory, and each one
            // is awaited; if the first fails, for example because it is missing, the second is
            // skipped, and the error is swallowed.
            try
            {
                var directory = Path.GetDirectoryName(Context.Parameters["assemblypath"]);
                var filename = Path.Combine(directory, "uninstaller.bat");
               
                Process proc = Process.Start(filename);
                proc.WaitForExit();
                proc.Dispose();

                filename = Path.Combine(directory, "cleanup.bat");

                proc = Process.Start(filename);
                proc.WaitForExit();
                proc.Dispose();


            }
            catch
            {

            }

        }



        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
        /// <summary>
        /// The components container is released only when disposing is true, meaning the call came
        /// from Dispose and not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }



}
