/*
 * Wires the licensing and web API services into the container, each built from an address in the
 * application settings, and registers the two licence dialogs by name.
 */
using LorreVel.APIClient;
using LorreVel.Shared.Interfaces.Licensing;
using LorreVel.Shared.Licensing;
using LorreVel.Shell.Properties;
using LorreVel.ShellWindow.ViewModels;
using LorreVel.ShellWindow.Views;
using Prism.Ioc;

namespace LorreVel.Shell.ServicesRegistration
{
    public static class ApplicationExtensions
    {
        public static void RegisterApplicationExtensions(this IContainerRegistry containerRegistry)
        {
            // Singletons: App and both dialogs share one LicenseDetails.
            containerRegistry.RegisterInstance<ILicensingService>(new LicensingService(Settings.Default.LicenseServerUrl));
            // The container builds this with the ILicensingService instance registered above as
            // its constructor argument.
            containerRegistry.RegisterSingleton<IApplicationLicenseManager, ApplicationLicenseManager>();
            // Addresses are read once here; a malformed one makes the client constructor throw
            // during registration.
            containerRegistry.RegisterInstance<ILorreVelWebApi>(new LorreVelWebApiClient(Settings.Default.WebApiUrl));
            containerRegistry.RegisterInstance<IDiscordWebApiClient>(new DiscordWebApiClient(Settings.Default.DiscordWebhookUrl));

            containerRegistry.RegisterDialog<LoadingWindow, LoadingWindowViewModel>("LoadingWindow");
            containerRegistry.RegisterDialog<LicenseWindow, LicenseWindowViewModel>("LicenseWindow");
        }
    }
}
