/*
 * Configures log4net from the file location PrintConfig supplies, hooks unhandled exceptions, then
 * opens the main window, passing the first command-line argument if there is one. Both exception
 * handlers log the error, show it in a message box and shut the application down.
 */
using System;
using System.IO;
using System.Windows;
using WindowEnvironment;

namespace PrintClient
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private log4net.ILog logger;
        PrintConfig config = new PrintConfig();
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Logging is configured before the logger is fetched so the logger uses that
            // configuration; ConfigureAndWatch also reloads it when the file changes.
            log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo(config.LogConfigLocation()));

            logger = log4net.LogManager.GetLogger(typeof(App));


            AppDomain.CurrentDomain.UnhandledException += AppDomain_UnhandledException;


            logger.Debug("***************** Print Client Started  ***********************");


            MainWindow main;
            // Each level is checked so that missing or empty arguments lead to MainWindow(null)
            // instead of an exception.
            if (e != null && e.Args != null && e.Args.Length > 0 && e.Args[0] != null)
                main = new MainWindow(e.Args[0]);
            else
                main = new MainWindow(null);

            main.Show();
        }

       
        private void AppDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            logger.Error(e.ExceptionObject);
            System.Windows.MessageBox.Show("UnhandledException :" + e.ExceptionObject);
            // Shutdown is queued to the dispatcher because this event can be raised on any thread,
            // not only the UI thread.
            Dispatcher.BeginInvoke(new Action(Shutdown));
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            logger.Error(e.Exception.Message, e.Exception);
            System.Windows.MessageBox.Show("DispatcherUnhandledException :" + e.Exception.Message);
            // Shutdown is called directly here because dispatcher exceptions are reported on the
            // dispatcher's own thread.
            Shutdown();
        }
    }
}
