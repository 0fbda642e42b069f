using System.Configuration;

namespace LorreVel.Shell.Properties
{
    // Written by hand: the SDK build runs no settings designer. Values live in App.config.
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LicenseFilePath
        {
            get => (string)this["LicenseFilePath"];
            set => this["LicenseFilePath"] = value;
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:5080/licensing/")]
        public string LicenseServerUrl => (string)this["LicenseServerUrl"];

        [ApplicationScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:5080/api/")]
        public string WebApiUrl => (string)this["WebApiUrl"];

        [ApplicationScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:5080/discord/webhook")]
        public string DiscordWebhookUrl => (string)this["DiscordWebhookUrl"];
    }
}
