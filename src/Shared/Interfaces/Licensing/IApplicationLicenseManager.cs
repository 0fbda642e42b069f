using System;
using System.Threading.Tasks;

namespace LorreVel.Shared.Interfaces.Licensing
{
    public interface IApplicationLicenseManager
    {
        LicenseDetails LicenseDetails { get; }

        /// <summary>
        /// True when the file at licenseFilePath holds a key that the licence server finds valid
        /// and not expired; LicenseDetails is then filled.
        /// </summary>
        Task<bool> CheckMachineForLicenseAsync(string licenseFilePath);

        /// <summary>
        /// True when the licence server grants a trial key that then checks valid.
        /// </summary>
        Task<bool> TryCreateTrialLicenseAsync();
    }

    public class LicenseDetails
    {
        public bool IsValid { get; set; }
        public bool IsTrial { get; set; }
        public string Key { get; set; }
        public string MachineCode { get; set; }
        public int DaysRemaining { get; set; }

        /// <summary>
        /// Null when the licence has no expiry.
        /// </summary>
        public DateTime? ExpiresAt { get; set; }
    }
}
