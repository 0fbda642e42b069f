/*
 * Decides whether this machine is licensed, starting from either the key in the licence file or a
 * newly granted trial key. Both go through one check that has the licensing service activate the
 * key, and only a valid, unexpired answer is copied into LicenseDetails.
 */
using System;
using System.Threading.Tasks;
using LorreVel.Shared.Interfaces.Licensing;

namespace LorreVel.Shared.Licensing
{
    public class ApplicationLicenseManager : IApplicationLicenseManager
    {
        private readonly ILicensingService licensingService;

        public ApplicationLicenseManager(ILicensingService licensingService) => this.licensingService = licensingService;

        /// <summary>
        /// This object is created once and never replaced, so values from an earlier success remain
        /// after a later failed check.
        /// </summary>
        public LicenseDetails LicenseDetails { get; } = new LicenseDetails();

        public async Task<bool> CheckMachineForLicenseAsync(string licenseFilePath) =>
            await this.CheckKeyAsync(await this.licensingService.CheckLocalMachineForLicenseFileAsync(licenseFilePath));

        public async Task<bool> TryCreateTrialLicenseAsync() =>
            await this.CheckKeyAsync(await this.licensingService.CreateTrialLicenseKeyAsync());

        /// <summary>
        /// Fills LicenseDetails when the licence server finds the key valid and not expired (a null
        /// Expires means no expiry).
        /// </summary>
        private async Task<bool> CheckKeyAsync(string licenseKey)
        {
            if (string.IsNullOrEmpty(licenseKey)) return false;
            // CheckLicense blocks until the server answers, so it runs on the thread pool to leave
            // the caller's thread free.
            var status = await Task.Run(() => this.licensingService.CheckLicense(licenseKey));
            if (!status.IsValid || (status.Expires != null && status.Expires <= DateTime.UtcNow)) return false;

            this.LicenseDetails.IsValid = status.IsValid;
            this.LicenseDetails.IsTrial = status.TrialActivation;
            this.LicenseDetails.Key = status.LicenseKey;
            this.LicenseDetails.MachineCode = status.MachineCode;
            this.LicenseDetails.DaysRemaining = status.DaysLeft;
            this.LicenseDetails.ExpiresAt = status.Expires;
            return true;
        }
    }
}
