using System;
using System.Threading.Tasks;

namespace LorreVel.Shared.Interfaces.Licensing
{
    public interface ILicensingService
    {
        /// <summary>
        /// The key stored in the .skm file, or null when the path is empty or the file is missing.
        /// </summary>
        Task<string> CheckLocalMachineForLicenseFileAsync(string licenseFilePath);

        Task SaveLicenseToLocalMachine(string licenseKey, string licenseFilePath);

        Task<string> GetMachineCodeAsync();

        /// <summary>
        /// Asks the licence server to activate the key for this machine. Never throws: a refusal or
        /// an unreachable server gives IsValid false with the reason in ErrorMessage.
        /// </summary>
        LicenseStatus CheckLicense(string licenseKey);

        /// <summary>
        /// A trial key for this machine from the licence server, or null when it is refused.
        /// </summary>
        Task<string> CreateTrialLicenseKeyAsync();
    }

    /// <summary>
    /// The licence server's answer to an activation.
    /// </summary>
    public class LicenseStatus
    {
        public bool IsValid { get; set; }
        public string ErrorMessage { get; set; }
        public string LicenseId { get; set; }
        public string LicenseKey { get; set; }
        public string MachineCode { get; set; }

        /// <summary>
        /// Null when the licence has no expiry.
        /// </summary>
        public DateTime? Expires { get; set; }
        public bool TrialActivation { get; set; }
        public int DaysLeft { get; set; }
    }
}
