/*
 * Checks the licence file round trip, the manager's refusals and the service's error text against
 * a licence server at StandIn.Url that refuses every key and trial. The last test uses an address
 * from StandIn.FreeUrl and expects it to be unreachable.
 */
using System.IO;
using System.Threading.Tasks;
using LorreVel.Shared.Licensing;
using Xunit;

namespace LorreVel.Tests
{
    public class LicensingTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own service.
        /// </summary>
        private readonly LicensingService licensingService = new LicensingService(StandIn.Url + "licensing/");

        [Fact]
        public async Task NoLicenceWithoutAFileOrWithAKeyTheServerRefuses()
        {
            var licenseManager = new ApplicationLicenseManager(this.licensingService);
            Assert.False(await licenseManager.CheckMachineForLicenseAsync(""));
            Assert.False(await licenseManager.CheckMachineForLicenseAsync(Path.Combine(Path.GetTempPath(), "missing-lorrevel.skm")));

            // GetTempFileName creates an empty file, which the save then overwrites with the key.
            var path = Path.GetTempFileName();
            await this.licensingService.SaveLicenseToLocalMachine("AB-CD-EF-GH", path);
            Assert.Equal("AB-CD-EF-GH", await this.licensingService.CheckLocalMachineForLicenseFileAsync(path));
            Assert.False(await licenseManager.CheckMachineForLicenseAsync(path));
            // The refusal returns before LicenseDetails is written, so IsValid keeps its default
            // of false.
            Assert.False(licenseManager.LicenseDetails.IsValid);
            File.Delete(path);
        }

        [Fact]
        public async Task ARefusedTrialGivesNoLicence()
        {
            var licenseManager = new ApplicationLicenseManager(this.licensingService);
            Assert.False(await licenseManager.TryCreateTrialLicenseAsync());
            Assert.Null(licenseManager.LicenseDetails.Key);
        }

        [Fact]
        public async Task CheckLicenseCarriesTheServersReason()
        {
            var status = this.licensingService.CheckLicense("AB-CD-EF-GH");
            Assert.False(status.IsValid);
            // The refusal text names the key and machine code, and CheckLicense hands it on as
            // ErrorMessage.
            Assert.Contains("AB-CD-EF-GH", status.ErrorMessage);
            Assert.Contains(await this.licensingService.GetMachineCodeAsync(), status.ErrorMessage);
        }

        [Fact]
        public void AnUnreachableServerIsARefusalWithAMessage()
        {
            var status = new LicensingService(StandIn.FreeUrl()).CheckLicense("AB-CD-EF-GH");
            Assert.False(status.IsValid);
            Assert.False(string.IsNullOrEmpty(status.ErrorMessage));
        }
    }
}
