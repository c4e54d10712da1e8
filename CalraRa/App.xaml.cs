/*
 * Runs the WPF application as a single instance, using a named mutex that OnStartup claims and
 * OnExit releases. Startup shows a splash window and lets CefSharp assemblies load from an x64 or
 * x86 subfolder that matches the process. It then initializes Cef and replaces the splash with the
 * main window on the dispatcher. Unhandled dispatcher exceptions are logged, and in full-screen
 * mode they start a restart that the user can cancel.
 */
using CefSharp.Wpf;
using CalraRa.Utils;
using MibeFen.Logging;
using MibeFen.Utils;

using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using System.Threading.Tasks;

namespace CalraRa {

    public partial class App : Application {

        private string DEBUG_MSG_NAME = "App";

        /// <summary>
        /// The result of license registration is stored in isValidSyncfusionLicense, so a failed
        /// registration does not stop the app from starting.
        /// </summary>
        public App() {
            try {
                Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
                isValidSyncfusionLicense = true;
            } catch (Exception) {
                isValidSyncfusionLicense = false;
            }
        }

        private Mutex mutex;
        protected override void OnExit(ExitEventArgs e) {
            if (mutex != null) {
                mutex.ReleaseMutex();
            }
            base.OnExit(e);
        }

        /// <summary>
        /// Because this flag is static and never cleared, at most one restart is attempted for the
        /// whole process.
        /// </summary>
        private static bool _restartTriggered;
        /// <summary>
        /// Every dispatcher exception is marked handled so the app keeps running; once a restart
        /// has been triggered, later ones return at once.
        /// </summary>
        private void AppUI_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e) {
            e.Handled = true;

            // Avoid double-restarting, protect this block with a static bool, ensuring the block cannot be entered
            // twice. 
            if (_restartTriggered == true)
                return;

            // Restart is only attempted in full-screen mode; otherwise the exception is only
            // logged, and a later one in full-screen mode still restarts.
            if (this.MainWindow is MainWindow && ((MainWindow)this.MainWindow).IsFullScreenMode()) {

                _restartTriggered = true;

                // The full ToString text, which includes the stack trace, is logged as well as the
                // exception entry, before the restart starts.
                LogWriter.Instance.ExceptionLog("App AutoRestart", e.Exception);
                LogWriter.Instance.Msg("App TrackStace " + e.Exception.ToString(), true);

                SysUtils.Restart(false);

                // Choosing No runs "shutdown /a", aborting the restart that was just scheduled.
                if (System.Windows.Forms.MessageBox.Show(
                      Translator.Instance.Translate("RestartMessage"),
                      Translator.Instance.Translate("RestartSystem"),
                      System.Windows.Forms.MessageBoxButtons.YesNo,
                      System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.No) {
                    System.Diagnostics.ProcessStartInfo processInfo = new System.Diagnostics.ProcessStartInfo("shutdown", "/a");
                    processInfo.CreateNoWindow = true;
                    processInfo.UseShellExecute = false;

                    //This executes the abort shutdown command
                    System.Diagnostics.Process.Start(processInfo);

                    MessageBox.Show(Translator.Instance.Translate("RestartCanceled"));
                }
            } else {
                // Outside full-screen mode the exception is only logged under DEBUG_MSG_NAME, and
                // the app keeps running.
                LogWriter.Instance.ExceptionLog(DEBUG_MSG_NAME, e.Exception);
            }
        }

        protected override void OnStartup(StartupEventArgs e) {
            // TimeSpan.Zero makes WaitOne a check that does not block. If another process already
            // owns the mutex, the message is shown and the process exits with code 0 before any
            // window or Cef setup.
            mutex = new Mutex(false, "CalraRaMutex");
            if (!mutex.WaitOne(TimeSpan.Zero)) {
                MessageBox.Show(Translator.Instance.Translate("AnotherInstanceOfAppIsRunning"));
                Environment.Exit(0);
            }

            base.OnStartup(e);

            var splashScreen = new SplashWindow();
            // The splash window is the MainWindow while Cef.Initialize runs on this thread.
            this.MainWindow = splashScreen;
            splashScreen.Show();
            // The handler is hooked before the Cef calls below, so a CefSharp assembly that fails
            // to load later reaches OnAssemblyResolve.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);

            var settings = new CefSharp.Wpf.CefSettings();

            // For example, a 64-bit process uses
            // ApplicationBase\x64\CefSharp.BrowserSubprocess.exe.
            settings.BrowserSubprocessPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, Environment.Is64BitProcess ? "x64" : "x86", "CefSharp.BrowserSubprocess.exe");
            settings.CefCommandLineArgs["autoplay-policy"] = "no-user-gesture-required";

            CefSharp.Cef.Initialize(settings);

            // The task only marshals back to the UI thread, so the main window is created once the
            // dispatcher runs again after OnStartup. The splash closes only after the main window
            // is shown.
            Task.Factory.StartNew(() => {
                this.Dispatcher.Invoke(() => {
                    MainWindow mainWindow = new MainWindow();
                    this.MainWindow = mainWindow;
                    mainWindow.Show();
                    splashScreen.Close();
                });
            });
        }

        private System.Reflection.Assembly OnAssemblyResolve(object sender, ResolveEventArgs args) {
            if (args.Name.StartsWith("CefSharp")) {
                // Only names that start with CefSharp are handled. The part before the first comma
                // plus .dll is looked up in the architecture folder; for example, "CefSharp.Core,
                // Version=..., Culture=neutral" becomes CefSharp.Core.dll. Returning null lets the
                // load fail as usual.
                string assemblyName = args.Name.Split(new[] { ',' }, 2)[0] + ".dll";
                string archSpecificPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase,
                                                       Environment.Is64BitProcess ? "x64" : "x86",
                                                       assemblyName);

                return File.Exists(archSpecificPath)
                           ? Assembly.LoadFile(archSpecificPath)
                           : null;
            }

            return null;

        }

        public bool isValidSyncfusionLicense;
    }
}
