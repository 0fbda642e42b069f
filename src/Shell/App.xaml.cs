/*
 * Starts the Prism application as a single instance and adds a handler that logs any unhandled
 * UI-thread exception to log.txt in the user's application-data LorreVel folder, then shuts down.
 * Module loading is deferred behind the LoadingWindow dialog and runs only in InitializeThis, the
 * callback for when that dialog closes. After initialization, the navigation bar goes into
 * NavigationRegion, and a recurring check opens the LicenseWindow dialog whenever the configured
 * license file fails.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Services.Dialogs;
using Prism.Unity;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using LorreVel.Shared.Helpers;
using LorreVel.Shared.Interfaces.Licensing;
using LorreVel.Shell.ServicesRegistration;
using LorreVel.Shell.Views;

namespace LorreVel.Shell
{
    public partial class App : PrismApplication
    {
        protected override Window CreateShell()
        {
            // Creates the LorreVel application-data folder that the error handler writes log.txt
            // into. CreateDirectory does nothing if the folder already exists.
            this.InitializeApplicationDataFolder();

            return Container.Resolve<Shell>();
        }

        protected override void OnInitialized()
        {
            var regionManager = Container.Resolve<IRegionManager>();

            var licenseManager = Container.Resolve<IApplicationLicenseManager>();
            var dialogService = Container.Resolve<IDialogService>();


            // NavigationRegion: Shell.xaml

            // Navbar View
            regionManager.Regions["NavigationRegion"].Add(Container.Resolve<NavigationUserControl>());

            // Check For License periodically

            PeriodicTasksHelper.RunPeriodicAsync(async () =>
            {
                // Each run reads the license path from settings again, so a path saved by the
                // loading dialog is used. CancellationToken.None means nothing here ever stops the
                // loop.
                if ((await licenseManager.CheckMachineForLicenseAsync(LorreVel.Shell.Properties.Settings.Default.LicenseFilePath)) == false)
                {
                    // When the license dialog closes, its result goes to InitializeThis, the same
                    // callback the loading dialog uses, which calls base.InitializeModules.
                    dialogService.ShowDialog("LicenseWindow", new DialogParameters(), this.InitializeThis);
                }
            }, TimeSpan.FromMinutes(2), TimeSpan.FromMinutes(5), CancellationToken.None);


           

            // OnInit
            base.OnInitialized();
        }

        // Registration View -> Views.To View Model
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterApplicationExtensions();
        }

        // Modules From Configuration
        protected override IModuleCatalog CreateModuleCatalog()
        {
            return new ConfigurationModuleCatalog();
        }


        protected override void InitializeModules()
        {
            // Modules are not loaded here. Instead, the LoadingWindow dialog is shown, and
            // base.InitializeModules waits for InitializeThis, which the dialog service calls when
            // that dialog closes.
            this.Container.Resolve<IDialogService>().ShowDialog("LoadingWindow", InitializeThis);
        }

        public void InitializeThis(IDialogResult result)
        {
            base.InitializeModules();


            // Loading Modules
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            ErrorHandling();


            // allow only one running instance
            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length <= 1)
            {
                // Processes are matched by name, so the count includes this one. A count of 1
                // means no other copy is running and startup continues. A count of 2 or more shuts
                // this copy down before anything is built.
                base.OnStartup(e);
            }
            else { Application.Current.Shutdown(); }

        }


        // Methods For Class

        private void ErrorHandling()
        {
            if (Application.Current != null)
            {
                Application.Current.DispatcherUnhandledException += this.Current_DispatcherUnhandledException;
            }
        }
        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            string errorMessage = string.Format("Error: {0}, StackTrace: {1}", e.Exception, e.Exception.StackTrace);


            // Logs Error

            using (StreamWriter writer = File.AppendText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LorreVel") + "/log.txt"))
            {
                this.LogError(e.Exception, writer);
            }

            // Shows MessageBox with error

            MessageBox.Show("Unexpected error occured/ Contact LorreVel support and provide log.txt file you will find in installation directory of LorreVel " + errorMessage, "Error");

            // Marking the exception handled stops WPF's default crash. The app then closes through
            // Shutdown once the user has dismissed the message box.
            e.Handled = true;

            // Shut down the App
            Application.Current.Shutdown();
        }
        private void LogError(Exception exception, StreamWriter streamWriter)
        {
            streamWriter.Write("\r\nLog Entry : ");
            streamWriter.WriteLine("{0} {1}", DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString());
            streamWriter.WriteLine(" Message: " + exception.Message);
            streamWriter.WriteLine(" StackTrace: " + exception.StackTrace);
            streamWriter.WriteLine("-------------------------------");
        }

        // AppData Folder Init
        private void InitializeApplicationDataFolder()
        {
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LorreVel"));
        }
    }
}
