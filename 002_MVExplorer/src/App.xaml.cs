/*
 * Starts the program with a logon window and, after a successful logon, opens the main window. The
 * constructor applies an optional UICulture from the config file and hooks startup and crash
 * handlers. Startup shows MVELogon, and its LogonExecuted event hands the typed credentials to a
 * thread-pool worker. The worker reports back by posting calls to the UI dispatcher, because the
 * logon window belongs to that thread. On success it posts LogonComplete, which starts the
 * fade-out, and then LoadMain, which makes an MVEMain the MainWindow. When the fade-out ends,
 * logon_FadeOuted shows that window and hands it the shared connector, or shuts down if the user
 * cancelled.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using MeetCommon.Service;

namespace MVExplorer
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        private MVELogon logon;
        /// <summary>
        /// Set on the cancel path and read when the fade-out ends, so one FadeOuted handler can
        /// tell a cancel from a finished logon.
        /// </summary>
        private bool fCanceled;

        private MeetCommon.Service.MVESettings appSettings = new MeetCommon.Service.MVESettings();
        /// <summary>
        /// One connector is shared: the worker thread logs it on, and it is later handed to the
        /// main window, so the session carries over.
        /// </summary>
        private MeetServerConnector connector = new MeetServerConnector();

        public App()
        {
            string culture = String.Empty;
            try
            {
                culture = ConfigurationManager.AppSettings["UICulture"];
            }
            catch (ConfigurationErrorsException)
            {
                // ignored
            }
            // An empty or absent setting, or a config file that fails to load, leaves the system
            // culture in place.
            if (!String.IsNullOrEmpty(culture))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            }
            this.Startup += new StartupEventHandler(App_Startup);
            this.Dispatcher.UnhandledException += new DispatcherUnhandledExceptionEventHandler(Dispatcher_UnhandledException);
            AppDomain.CurrentDomain.UnhandledException += new System.UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            MessageBox.Show("Aborting due to exception: " + (e.ExceptionObject as Exception).Message, "MVExplorer - AppDomain Error");
        }

        void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps WPF from ending the process; the handler closes
            // the main window itself instead.
            e.Handled = true;
            MessageBox.Show("Aborting due to exception: " + e.Exception.Message, "MVExplorer - Application Error");
            MainWindow.Close();
        }

        void App_Startup(object sender, StartupEventArgs e)
        {
            logon = new MVELogon();
            logon.UserName = appSettings.GetText("UserName");
            logon.LogonExecuted += new EventHandler(logon_LogonExecuted);
            logon.LogonCancelled += new EventHandler(logon_LogonCancelled);
            logon.FadeOuted += new EventHandler(logon_FadeOuted);
            logon.Show();
        }

        void logon_LogonCancelled(object sender, EventArgs e)
        {
            fCanceled = true;
            logon.FadeOut();
        }
        void logon_FadeOuted(object sender, EventArgs e)
        {
            // Reached after a cancel through logon_LogonCancelled and after a success through
            // CloseLogon; both call FadeOut.
            if (fCanceled == true)
            {
                this.Shutdown();
                return;
            }
            // MainWindow is the MVEMain that LoadMain set after LogonComplete, and the connector
            // is assigned before the keyword query uses it.
            MVEMain m = MainWindow as MVEMain;
            m.Show();
            m.ServerConnector = connector;
            m.KeywordDocument = connector.QueryKeywords();
        }
        void logon_LogonExecuted(object sender, EventArgs e)
        {
            // An empty user name starts no logon; it only clears the saved name, and the logon
            // window stays open.
            if (logon.UserName == "")
            {
                appSettings.SetText("UserName", "");
            }
            else
            {
                Logon();
            }
        }

        delegate void NoArgDelegate();
        delegate void OneArgDelegate(string arg);
        delegate void TwoArgDelegate(string arg1, string arg2, object args);
        /// <summary>
        /// Disables the form so it cannot be submitted twice, and reads the localized messages on
        /// the UI thread so the worker only sees a plain dictionary.
        /// </summary>
        void Logon()
        {
            TwoArgDelegate tad = new TwoArgDelegate(LogonThread);
            logon.EnableUI = false;

            Dictionary<string, string> args = new Dictionary<string, string>();
            args.Add("LogonProcessing", Application.Current.Resources["LogonProcessing"] as string);
            args.Add("InvalidCredential", Application.Current.Resources["InvalidCredential"] as string);
            args.Add("NetworkFailure", Application.Current.Resources["NetworkFailure"] as string);
            args.Add("UpdateLogonMessage", Application.Current.Resources["UpdateLogonMessage"] as string);

            // Runs LogonThread on a thread-pool thread with no callback, so results return only
            // through the dispatcher posts.
            tad.BeginInvoke(logon.UserName, logon.Password, args, null, null);
        }

        /// <summary>
        /// With valid credentials it posts the processing message, saves the name, and posts
        /// LogonComplete and then LoadMain. A rejected logon posts LogonFailed with the
        /// invalid-credential text.
        /// </summary>
        void LogonThread(string username, string password, object args)

        {
            try
            {
                Dictionary<string, string> dmsg = args as Dictionary<string, string>;

                string msg = dmsg["LogonProcessing"];
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OneArgDelegate(UpdateLogonMessage), msg);
                if (connector.Logon(username, password))
                {
                    appSettings.SetText("UserName", username);
                    // Both calls are posted at Normal priority, so LogonComplete runs before
                    // LoadMain.
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OneArgDelegate(LogonComplete), dmsg["UpdateLogonMessage"]);
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new NoArgDelegate(LoadMain));
                }
                else
                {
                    msg = dmsg["InvalidCredential"];
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OneArgDelegate(LogonFailed), msg);
                }
            }
            catch (MVENetworkOperationException e)
            {
                string message = e.Message;
                // Network errors show their own message rather than a resource string.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OneArgDelegate(LogonFailed), message);
            }
            catch (Exception e)
            {
                // Any other failure, such as saving the user name, is shown the same way; the
                // worker's exception would otherwise be lost with the logon window still disabled.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OneArgDelegate(LogonFailed), e.Message);
            }
        }
        void CloseLogon()
        {
            logon.FadeOut();
        }

        void LogonComplete(string message)
        {
            UpdateLogonMessage(message);
            CloseLogon();
        }
        void LogonFailed(string message)
        {
            UpdateLogonMessage(message);
            // Re-enabling the form lets the user correct the input and try again.
            logon.EnableUI = true;
        }
        void UpdateLogonMessage(string message)
        {
            logon.Message = message;
        }
        /// <summary>
        /// Only creates the main window; showing it waits for the logon window's fade-out.
        /// </summary>
        void LoadMain()
        {
            MainWindow = new MVEMain();
            MainWindow.ContentRendered += new EventHandler(MainWindow_ContentRendered);
        }

        void MainWindow_ContentRendered(object sender, EventArgs e)
        {
        }
    }
}
